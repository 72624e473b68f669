/*
 * Loads, validates, saves and lists the site's administrator users in the usuario table through
 * BaseDatos. Both lookup constructors and the search listing map rows with the same Llenar method.
 * Guardar rejects a missing name, first surname or email and an email already used by another
 * user. It then inserts when ID_USUARIO is 0 and updates otherwise. ListarParaBusquedas returns
 * active users in the WsPersona shape used for people searches.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RALVAVEX.GRSalas.BC.Util;
using RALVAVEX.GRSalas.BC.WSRalvavexBuscador;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>Usuario administrador del sitio.</summary>
    public class USUARIO
    {
        #region Propiedades

        /// <summary>
        /// Zero marks a user not yet stored; Guardar inserts the user and sets this to the
        /// generated key.
        /// </summary>
        public int ID_USUARIO { get; set; }
        public string NOMBRE { get; set; }
        public string APELLIDO1 { get; set; }
        public string APELLIDO2 { get; set; }
        public string EMAIL { get; set; }
        /// <summary>
        /// Filters both listings: Listar by the value passed in, ListarParaBusquedas keeping only
        /// true.
        /// </summary>
        public bool ACTIVO { get; set; }
        public string OBSERVACIONES { get; set; }

        #endregion

        #region Constructores

        /// <summary>Usuario nuevo.</summary>
        public USUARIO()
        {
        }

        /// <summary>Carga el usuario con ese identificador.</summary>
        public USUARIO(int id)
        {
            BaseDatos.Recorrer("SELECT * FROM usuario WHERE id_usuario = @p0", Llenar, id);
        }

        /// <summary>Carga el usuario con ese correo (sin encontrarlo, EMAIL queda null).</summary>
        public USUARIO(string email)
        {
            // Matches case-insensitively; if several rows match, Llenar runs for each and the last
            // row read wins.
            BaseDatos.Recorrer("SELECT * FROM usuario WHERE lower(email) = lower(@p0)", Llenar, email);
        }

        private void Llenar(IDataRecord r)
        {
            ID_USUARIO = (int)r["id_usuario"];
            NOMBRE = BaseDatos.Valor<string>(r, "nombre");
            APELLIDO1 = BaseDatos.Valor<string>(r, "apellido1");
            APELLIDO2 = BaseDatos.Valor<string>(r, "apellido2");
            EMAIL = BaseDatos.Valor<string>(r, "email");
            ACTIVO = (bool)r["activo"];
            OBSERVACIONES = BaseDatos.Valor<string>(r, "observaciones");
        }

        #endregion

        #region Guardar y borrar

        /// <summary>Inserta (ID_USUARIO 0) o actualiza el usuario.</summary>
        public void Guardar()
        {
            List<string> errores = new List<string>();
            if (string.IsNullOrWhiteSpace(NOMBRE)) errores.Add("El nombre es obligatorio.");
            if (string.IsNullOrWhiteSpace(APELLIDO1)) errores.Add("El primer apellido es obligatorio.");
            // The duplicate test runs only when an email was given. It excludes the user's own id,
            // so saving an unchanged user passes, while for a new user (id 0) every existing row
            // counts.
            if (string.IsNullOrWhiteSpace(EMAIL)) errores.Add("El correo electrónico es obligatorio.");
            else if (BaseDatos.Existe("SELECT 1 FROM usuario WHERE lower(email) = lower(@p0) AND id_usuario <> @p1", EMAIL.Trim(), ID_USUARIO))
                errores.Add("Ya existe un usuario con el correo electrónico " + EMAIL.Trim() + ".");
            BaseDatos.Comprobar(errores);

            // Name, first surname and email are stored trimmed; APELLIDO2 and OBSERVACIONES are
            // stored as given. The insert never references @p6.
            object[] valores = { NOMBRE.Trim(), APELLIDO1.Trim(), APELLIDO2, EMAIL.Trim(), ACTIVO, OBSERVACIONES, ID_USUARIO };
            if (ID_USUARIO == 0)
            {
                ID_USUARIO = (int)BaseDatos.Escalar("INSERT INTO usuario (nombre, apellido1, apellido2, email, activo, observaciones) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5) RETURNING id_usuario", valores);
            }
            else
            {
                BaseDatos.Ejecutar("UPDATE usuario SET nombre = @p0, apellido1 = @p1, apellido2 = @p2, email = @p3, activo = @p4, " +
                    "observaciones = @p5 WHERE id_usuario = @p6", valores);
            }
        }

        /// <summary>Borra el usuario.</summary>
        public void Borrar()
        {
            // Unlike buildings, users are removed outright, with no check for related rows.
            BaseDatos.Ejecutar("DELETE FROM usuario WHERE id_usuario = @p0", ID_USUARIO);
        }

        #endregion

        #region Listados

        /// <summary>Usuarios cuyo nombre, apellidos y correo contienen los textos dados, ordenados por <paramref name="ordenadoPor"/>.</summary>
        public static IQueryable Listar(string nombre, string apellidos, string email, bool activo, string ordenadoPor)
        {
            // The surname filter searches apellido1 and apellido2 joined by a space, with NULL
            // read as empty, so "rez Gó" matches "Pérez Gómez" and a missing second surname still
            // matches on the first; the query has no ORDER BY, so any order comes from Ordenar.
            List<FilaUsuario> filas = BaseDatos.Leer(
                "SELECT * FROM usuario WHERE activo = @p0 AND nombre ILIKE @p1 " +
                "AND (apellido1 || ' ' || coalesce(apellido2, '')) ILIKE @p2 AND email ILIKE @p3",
                r => new FilaUsuario
                {
                    Codigo = (int)r["id_usuario"],
                    Descripcion = (string)r["nombre"],
                    Apellidos = ((string)r["apellido1"] + " " + BaseDatos.Valor<string>(r, "apellido2")).Trim(),
                    Email = (string)r["email"],
                    Activo = (bool)r["activo"]
                },
                activo, BaseDatos.Contiene(nombre), BaseDatos.Contiene(apellidos), BaseDatos.Contiene(email));
            // A blank ordenadoPor returns the rows in the order the database produced them.
            return BaseDatos.Ordenar(filas, ordenadoPor);
        }

        /// <summary>Los administradores activos, como personas del buscador (ID_PERSONA = ID_USUARIO).</summary>
        public static List<WsPersona> ListarParaBusquedas()
        {
            // Keeps only active users. The user id doubles as ID_PERSONA, and PERSONA_PUESTO is
            // set to an empty array rather than left null.
            return BaseDatos.Leer("SELECT * FROM usuario WHERE activo ORDER BY nombre, apellido1, apellido2", r =>
            {
                USUARIO u = new USUARIO();
                u.Llenar(r);
                return new WsPersona
                {
                    ID_PERSONA = u.ID_USUARIO,
                    NOMBRE = u.NOMBRE,
                    APELLIDO1 = u.APELLIDO1,
                    APELLIDO2 = u.APELLIDO2,
                    EMAIL = u.EMAIL,
                    PERSONA_PUESTO = new WsPersonaPuesto[0]
                };
            });
        }

        #endregion
    }

    /// <summary>Fila del listado de usuarios.</summary>
    public class FilaUsuario
    {
        public int Codigo { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Both surnames joined and trimmed, so a missing second surname leaves no trailing space.
        /// </summary>
        public string Apellidos { get; set; }
        public string Email { get; set; }
        public bool Activo { get; set; }
    }
}
