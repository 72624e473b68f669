// Sustituye al servicio web corporativo de inicio de sesión WSValidacion: acepta los pares
// correo;contraseña del fichero Validacion.txt (junto a la dll) y responde "err ..." a lo demás.
using System;
using System.IO;
using System.Linq;
using Ralsara.Utils;

namespace WSValidacion
{
    /// <summary>Cliente del servicio de validación de usuarios.</summary>
    public class Validacion
    {
        /// <summary>"ok " + email si el par está en el fichero; si no, "err " y el motivo.</summary>
        public string Validar(string aplicacion, string email, string password, string url, string x)
        {
            bool valido = File.ReadAllLines(Rutas.Fichero("Validacion.txt"))
                .Where(l => !l.StartsWith("#"))
                .Select(l => l.Trim().Split(';'))
                .Any(p => p.Length == 2 && string.Equals(p[0], email, StringComparison.OrdinalIgnoreCase) && p[1] == password);
            return valido ? "ok " + email : "err Usuario o contraseña incorrectos";
        }
    }
}
