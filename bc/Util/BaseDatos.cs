using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Linq.Dynamic.Core;
using Npgsql;
using Ralsara.ExceptionManagement;

namespace RALVAVEX.GRSalas.BC.Util
{
    /// <summary>Acceso a la base de datos GRSalas (PostgreSQL) y utilidades comunes de las entidades.</summary>
    /// <remarks>Los valores se pasan en orden y el SQL los nombra @p0, @p1, ...; null se envía como NULL.</remarks>
    public static class BaseDatos
    {
        #region Conexión

        /// <summary>Cadena de conexión "GRSalas" del fichero de configuración.</summary>
        public static string CadenaConexion
        {
            get
            {
                ConnectionStringSettings cadena = ConfigurationManager.ConnectionStrings["GRSalas"];
                if (cadena == null)
                {
                    throw new ConfigurationErrorsException("Falta la cadena de conexión 'GRSalas' en la configuración.");
                }
                return cadena.ConnectionString;
            }
        }

        /// <summary>Abre una conexión nueva.</summary>
        public static NpgsqlConnection Abrir()
        {
            NpgsqlConnection conexion = new NpgsqlConnection(CadenaConexion);
            conexion.Open();
            return conexion;
        }

        #endregion

        #region Consultas

        /// <summary>Ejecuta una orden y devuelve las filas afectadas.</summary>
        public static int Ejecutar(string sql, params object[] valores)
        {
            using (NpgsqlConnection conexion = Abrir())
            {
                return Ejecutar(conexion, sql, valores);
            }
        }

        /// <summary>Ejecuta una orden en una conexión abierta (y su transacción, si la hay).</summary>
        public static int Ejecutar(NpgsqlConnection conexion, string sql, params object[] valores)
        {
            using (NpgsqlCommand orden = Orden(conexion, sql, valores))
            {
                return orden.ExecuteNonQuery();
            }
        }

        /// <summary>Primer valor de la primera fila (null si no hay filas o es NULL).</summary>
        public static object Escalar(string sql, params object[] valores)
        {
            using (NpgsqlConnection conexion = Abrir())
            {
                return Escalar(conexion, sql, valores);
            }
        }

        /// <summary>Primer valor de la primera fila, en una conexión abierta.</summary>
        public static object Escalar(NpgsqlConnection conexion, string sql, params object[] valores)
        {
            using (NpgsqlCommand orden = Orden(conexion, sql, valores))
            {
                object valor = orden.ExecuteScalar();
                return valor == DBNull.Value ? null : valor;
            }
        }

        /// <summary>True si la consulta devuelve alguna fila.</summary>
        public static bool Existe(string sql, params object[] valores)
        {
            return Escalar("SELECT EXISTS (" + sql + ")", valores) as bool? == true;
        }

        /// <summary>Llama a <paramref name="accion"/> con cada fila leída.</summary>
        public static void Recorrer(string sql, Action<IDataRecord> accion, params object[] valores)
        {
            using (NpgsqlConnection conexion = Abrir())
            using (NpgsqlCommand orden = Orden(conexion, sql, valores))
            using (NpgsqlDataReader lector = orden.ExecuteReader())
            {
                while (lector.Read())
                {
                    accion(lector);
                }
            }
        }

        /// <summary>Lista con un objeto por fila leída.</summary>
        public static List<T> Leer<T>(string sql, Func<IDataRecord, T> crear, params object[] valores)
        {
            List<T> lista = new List<T>();
            Recorrer(sql, r => lista.Add(crear(r)), valores);
            return lista;
        }

        private static NpgsqlCommand Orden(NpgsqlConnection conexion, string sql, object[] valores)
        {
            NpgsqlCommand orden = new NpgsqlCommand(sql, conexion);
            for (int i = 0; i < valores.Length; i++)
            {
                orden.Parameters.AddWithValue("p" + i, valores[i] ?? DBNull.Value);
            }
            return orden;
        }

        #endregion

        #region Utilidades

        /// <summary>Patrón ILIKE "contiene" para un texto (null o vacío: todo).</summary>
        public static string Contiene(string texto)
        {
            return "%" + (texto ?? string.Empty).Trim().Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%";
        }

        /// <summary>Valor de una columna, o el valor por defecto de T si es NULL.</summary>
        public static T Valor<T>(IDataRecord fila, string columna)
        {
            object valor = fila[columna];
            return valor == DBNull.Value ? default(T) : (T)valor;
        }

        /// <summary>Ordena una lista por un texto como "Descripcion desc" (propiedades sin distinguir mayúsculas).</summary>
        public static IQueryable Ordenar<T>(List<T> lista, string ordenadoPor)
        {
            IQueryable<T> consulta = lista.AsQueryable();
            return string.IsNullOrWhiteSpace(ordenadoPor) ? consulta : consulta.OrderBy(ordenadoPor.Trim());
        }

        /// <summary>Lanza una BusinessException con los errores dados, si hay alguno.</summary>
        public static void Comprobar(List<string> errores)
        {
            if (errores.Count > 0)
            {
                throw new BusinessException(string.Concat(errores.Select(e => "<LI>" + e + "</LI>")));
            }
        }

        #endregion
    }
}
