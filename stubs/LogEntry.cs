// Sustituye a Ralsara.LOG (librería corporativa de registro de Ralsara, que escribía en una base de datos):
// cada entrada se añade como una línea al fichero Ralsara.Utils.Rutas.Log.
using System;
using System.IO;
using Ralsara.Utils;

namespace Ralsara.LOG
{
    /// <summary>Tipo de entrada de registro.</summary>
    public enum LogType
    {
        Debug,
        Error,
        Excepcion
    }

    /// <summary>Entrada de registro: el constructor la escribe.</summary>
    public class LogEntry
    {
        private static readonly object bloqueo = new object();

        /// <summary>Añade la línea fecha|tipo|aplicacion|source|targetSite|usuario|mensaje al registro.</summary>
        public LogEntry(LogType tipo, string aplicacion, string source, string targetSite, string usuario, string mensaje)
        {
            string linea = string.Join("|", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), tipo, aplicacion, source,
                targetSite, usuario, (mensaje ?? string.Empty).Replace("\r", " ").Replace("\n", " "));
            lock (bloqueo)
            {
                File.AppendAllText(Rutas.Log, linea + Environment.NewLine);
            }
        }
    }
}
