/*
 * Three tests on RESERVA. The first seeds a booking by raw SQL and checks the three listings
 * before and after accepting, managing a resource request and cancelling: own bookings, pending
 * bookings for a responsible's rooms, and pending resource requests. The second saves a weekly
 * series through Guardar, checks its validation, and then changes either one repetition or the
 * whole series. The third checks that a resource-request lookup only succeeds through the booking
 * that owns the repetition.
 */
using System;
using System.Linq;
using RALVAVEX.GRSalas.BC;
using RALVAVEX.GRSalas.BC.Util;
using Xunit;

namespace GRSalas.Tests.BC
{
    public class ReservaTests
    {
        [Fact]
        public void AceptarCancelarYGestionarCambianLosTresListados()
        {
            string persona = Datos.Unico("persona") + "@x.com";
            string responsable = Datos.Unico("responsable") + "@x.com";
            int pais = Datos.Pais();
            int sala = Datos.Sala(Datos.Edificio(pais, "Central").ID_EDIFICIO, "Sala 1", responsable: responsable);
            TIPO_RECURSO cafe = Datos.TipoRecurso(Datos.Unico("Café"));
            // The booking declares two repetitions; RETURNING makes Escalar hand back the new id,
            // which is cast to int.
            int idReserva = (int)BaseDatos.Escalar("INSERT INTO reserva (id_sala, email_usuario, asunto, repeticiones) " +
                "VALUES (@p0, @p1, 'Comité', 2) RETURNING id_reserva", sala, persona);
            // Each call inserts one repetition on the given date from 09:30 to 11:00 without an
            // estado, and the assertions below expect it to read back as P.
            Func<DateTime, int> repeticion = fecha => (int)BaseDatos.Escalar("INSERT INTO reserva_repeticion (id_reserva, fecha, hora_inicio, hora_fin) " +
                "VALUES (@p0, @p1::date, '09:30', '11:00') RETURNING id_repeticion", idReserva, fecha);
            int primera = repeticion(new DateTime(2030, 1, 10));
            int segunda = repeticion(new DateTime(2030, 1, 17));
            // Only the second repetition requests the cafe type, so the resource listing yields
            // exactly one row.
            BaseDatos.Ejecutar("INSERT INTO reserva_repeticion_tipo_recurso (id_repeticion, id_tipo_recurso) VALUES (@p0, @p1)", segunda, cafe.ID_TIPO_RECURSO);

            // The owner's email is passed upper-cased and still matches; with "Fecha desc" the 17
            // January repetition comes before the 10 January one.
            var mias = Datos.Filas<FilaReserva>(RESERVA.Listar_MisReservas(persona.ToUpper(), "Fecha desc"));
            Assert.Equal(new[] { segunda, primera }, mias.Select(f => f.IdRepeticion));
            Assert.Equal(new TimeSpan(9, 30, 0), TimeSpan.Parse(mias[0].HoraInicio.ToString()));
            // A repetition with no requested resource reports TipoRecurso as an empty string, not
            // null.
            Assert.Equal(new[] { "P", "Comité", "Sala 1", "Central", responsable, "" }, new[] { mias[0].Estado, mias[0].Asunto, mias[0].Sala, mias[0].Edificio, mias[0].ResponsableSala, mias[0].TipoRecurso });
            Assert.Equal(pais, mias[0].IdPais);
            // For the room's responsible, both pending repetitions are listed in ascending date
            // order.
            Assert.Equal(new[] { primera, segunda }, Datos.Filas<FilaReserva>(RESERVA.Listar_ReservasSalaResponsable(responsable, "Fecha")).Select(f => f.IdRepeticion));
            FilaReserva peticion = Datos.Filas<FilaReserva>(RESERVA.Listar_ReservasSalaRecursosResponsable(responsable, "Fecha")).Single();
            Assert.Equal(cafe.ID_TIPO_RECURSO, peticion.IdTipoRecurso);
            Assert.Equal(cafe.DESC_TIPO_RECURSO, peticion.TipoRecurso);

            RESERVA reserva = new RESERVA(idReserva);
            Assert.Equal(2, reserva.REPETICIONES);
            // An id that belongs to no repetition of this booking yields null instead of throwing.
            Assert.Null(reserva.ObtenerRepeticion(primera + 1000000));
            // Accepting the first repetition and managing the second one's request leaves only the
            // second in the responsible listing. It also empties the resource listing, while the
            // owner still sees both, with states A and P.
            reserva.AceptaReserva(reserva.ObtenerRepeticion(primera));
            reserva.GestionaRecurso(reserva.ObtenerRepeticionTipoRecurso(segunda, cafe.ID_TIPO_RECURSO));
            Assert.Equal(new[] { "A", "P" }, Datos.Filas<FilaReserva>(RESERVA.Listar_MisReservas(persona, "Fecha")).Select(f => f.Estado));
            Assert.Equal(segunda, Datos.Filas<FilaReserva>(RESERVA.Listar_ReservasSalaResponsable(responsable, "Fecha")).Single().IdRepeticion);
            Assert.Empty(Datos.Filas<FilaReserva>(RESERVA.Listar_ReservasSalaRecursosResponsable(responsable, "Fecha")));
            Assert.True(reserva.ObtenerRepeticionTipoRecurso(segunda, cafe.ID_TIPO_RECURSO).GESTIONADO);

            // Cancelling sets state C; the repetition leaves the responsible listing but stays in
            // the owner's list.
            reserva.CancelaReserva(reserva.ObtenerRepeticion(segunda));
            Assert.Equal("C", new RESERVA(idReserva).ObtenerRepeticion(segunda).ESTADO);
            Assert.Empty(Datos.Filas<FilaReserva>(RESERVA.Listar_ReservasSalaResponsable(responsable, "Fecha")));
            Assert.Equal(new[] { "A", "C" }, Datos.Filas<FilaReserva>(RESERVA.Listar_MisReservas(persona, "Fecha")).Select(f => f.Estado));
            // A nonexistent booking id still constructs an object, and ObtenerRepeticion on it
            // returns null.
            Assert.Null(new RESERVA(idReserva + 1000000).ObtenerRepeticion(primera));
        }

        [Fact]
        public void GuardarUnaSerieSemanalYCambiarUnaRepeticionOTodas()
        {
            int sala = Datos.Sala(Datos.Edificio(Datos.Pais()).ID_EDIFICIO, "Sala");
            TIPO_RECURSO tipo = Datos.TipoRecurso(Datos.Unico("Pizarra"));
            // REPETICIONES 0 and an end time before the start are both invalid. The collection
            // initializer adds the resource type to TIPOS_RECURSO.
            RESERVA reserva = new RESERVA { ID_SALA = sala, EMAIL_USUARIO = "x@x.com", REPETICIONES = 0, TIPOS_RECURSO = { tipo.ID_TIPO_RECURSO } };
            var repeticion = new RESERVA_REPETICION { FECHA = new DateTime(2030, 3, 4), HORA_INICIO = new TimeSpan(11, 0, 0), HORA_FIN = new TimeSpan(10, 0, 0) };
            // One exception message mentions both the start time and the repetition count, so
            // Guardar reports both problems together.
            string mensaje = Assert.Throws<Ralsara.ExceptionManagement.BusinessException>(() => reserva.Guardar(repeticion)).Message;
            Assert.Contains("hora de inicio", mensaje);
            Assert.Contains("repetición", mensaje);

            reserva.REPETICIONES = 3;
            repeticion.HORA_FIN = new TimeSpan(12, 0, 0);
            // With 3 repetitions starting 4 March 2030, Guardar creates weekly dates 4, 11 and 18
            // March, each pending and each carrying the requested resource type.
            reserva.Guardar(repeticion);
            var repeticiones = new RESERVA(reserva.ID_RESERVA).ListarRepeticiones();
            Assert.Equal(new[] { 4, 11, 18 }, repeticiones.Select(r => r.FECHA.Day));
            Assert.All(repeticiones, r => Assert.Equal("P", r.ESTADO));
            Assert.All(repeticiones, r => Assert.NotNull(reserva.ObtenerRepeticionTipoRecurso(r.ID_REPETICION, tipo.ID_TIPO_RECURSO)));

            RESERVA_REPETICION segunda = repeticiones[1];
            segunda.FECHA = new DateTime(2030, 3, 12);
            segunda.HORA_INICIO = new TimeSpan(8, 0, 0);
            // Saving an existing repetition changes only that one: the second moves to 12 March at
            // 08:00, while the first and third keep their dates and times.
            reserva.Guardar(segunda);
            Assert.Equal(new[] { "04 11:00", "12 08:00", "18 11:00" }, reserva.ListarRepeticiones().Select(r => r.FECHA.ToString("dd ") + r.HORA_INICIO.ToString(@"hh\:mm")));

            reserva.ASUNTO = "Serie";
            // A repetition with no id makes Guardar update the whole series. Each repetition keeps
            // its own date, ignoring the 2031 date passed, but takes the new 16:00 start, and the
            // booking's ASUNTO is stored too.
            reserva.Guardar(new RESERVA_REPETICION { FECHA = new DateTime(2031, 1, 1), HORA_INICIO = new TimeSpan(16, 0, 0), HORA_FIN = new TimeSpan(17, 0, 0) });
            Assert.Equal(new[] { "04 16:00", "12 16:00", "18 16:00" }, reserva.ListarRepeticiones().Select(r => r.FECHA.ToString("dd ") + r.HORA_INICIO.ToString(@"hh\:mm")));
            Assert.Equal("Serie", new RESERVA(reserva.ID_RESERVA).ASUNTO);
        }

        [Fact]
        public void PeticionDeRecursoSoloDeSuReserva()
        {
            string responsable = Datos.Unico("responsable") + "@x.com";
            int sala = Datos.Sala(Datos.Edificio(Datos.Pais()).ID_EDIFICIO, "Sala", responsable: responsable);
            TIPO_RECURSO tipo = Datos.TipoRecurso(Datos.Unico("Proyector"));
            int idReserva = (int)BaseDatos.Escalar("INSERT INTO reserva (id_sala, email_usuario) VALUES (@p0, 'x@x.com') RETURNING id_reserva", sala);
            int rep = (int)BaseDatos.Escalar("INSERT INTO reserva_repeticion (id_reserva, fecha, hora_inicio, hora_fin, estado) " +
                "VALUES (@p0, '2030-02-01', '10:00', '11:00', 'P') RETURNING id_repeticion", idReserva);
            BaseDatos.Ejecutar("INSERT INTO reserva_repeticion_tipo_recurso (id_repeticion, id_tipo_recurso) VALUES (@p0, @p1)", rep, tipo.ID_TIPO_RECURSO);

            // A booking inserted without repeticiones reads back with null REPETICIONES.
            Assert.Null(new RESERVA(idReserva).REPETICIONES);
            Assert.NotNull(new RESERVA(idReserva).ObtenerRepeticionTipoRecurso(rep, tipo.ID_TIPO_RECURSO));
            // The same repetition and type looked up through a nonexistent booking id give null,
            // so the lookup is scoped to the booking.
            Assert.Null(new RESERVA(idReserva + 1000000).ObtenerRepeticionTipoRecurso(rep, tipo.ID_TIPO_RECURSO));
        }
    }
}
