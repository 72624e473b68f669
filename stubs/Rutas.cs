// Sustituye a Ralsara.Utils (librería corporativa de utilidades de Ralsara): aquí, las rutas de los
// ficheros que usan los demás sustitutos (el registro y los datos que viajan junto a GRSalas.Stubs.dll).
using System;
using System.IO;

namespace Ralsara.Utils
{
    /// <summary>Rutas de ficheros de los sustitutos.</summary>
    public static class Rutas
    {
        /// <summary>Fichero de registro (una línea por entrada).</summary>
        public static string Log
        {
            get { return Path.Combine(Path.GetTempPath(), "ralsara-log.txt"); }
        }

        /// <summary>Ruta completa de un fichero de datos situado junto a GRSalas.Stubs.dll.</summary>
        public static string Fichero(string nombre)
        {
            // CodeBase y no Location: ASP.NET ejecuta una copia (shadow copy) de bin/
            string dll = new Uri(typeof(Rutas).Assembly.CodeBase).LocalPath;
            return Path.Combine(Path.GetDirectoryName(dll), nombre);
        }
    }
}
