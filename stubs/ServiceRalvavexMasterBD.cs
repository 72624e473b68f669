// Sustituye al servicio web corporativo de datos maestros ServiceRalvavexMasterBD (su proxy vivía en la capa BC,
// de ahí el espacio de nombres): token de aplicación, países y personas leídos de Maestros.xml (junto a la dll).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Ralsara.Utils;

namespace RALVAVEX.GRSalas.BC.WSRalvavexBuscador
{
    /// <summary>País de los maestros.</summary>
    public class WsPais
    {
        /// <summary>Identificador.</summary>
        public int ID_PAIS { get; set; }

        /// <summary>Nombre.</summary>
        public string DESC_PAIS { get; set; }
    }

    /// <summary>Puesto de una persona en una empresa.</summary>
    public class WsPersonaPuesto
    {
        /// <summary>Empresa.</summary>
        public int ID_EMPRESA { get; set; }
    }

    /// <summary>Persona de los maestros.</summary>
    public class WsPersona
    {
        /// <summary>Identificador.</summary>
        public int ID_PERSONA { get; set; }

        /// <summary>Nombre.</summary>
        public string NOMBRE { get; set; }

        /// <summary>Primer apellido.</summary>
        public string APELLIDO1 { get; set; }

        /// <summary>Segundo apellido.</summary>
        public string APELLIDO2 { get; set; }

        /// <summary>Correo electrónico.</summary>
        public string EMAIL { get; set; }

        /// <summary>Puestos (empresas) de la persona.</summary>
        public WsPersonaPuesto[] PERSONA_PUESTO { get; set; }

        /// <summary>La misma persona (ID_PERSONA), aunque venga de otra llamada: Union la da una sola vez.</summary>
        public override bool Equals(object obj)
        {
            WsPersona otra = obj as WsPersona;
            return otra != null && otra.ID_PERSONA == ID_PERSONA;
        }

        /// <summary>Según ID_PERSONA, como Equals.</summary>
        public override int GetHashCode()
        {
            return ID_PERSONA;
        }
    }

    /// <summary>Cliente del servicio de maestros.</summary>
    public class ServiceRalvavexMasterBD
    {
        private static readonly HashSet<string> tokens = new HashSet<string>();

        #region Operaciones

        /// <summary>Token para una aplicación registrada en los maestros.</summary>
        public string ObtenerToken(string aplicacionCodigo, string aplicacionNombre, string url)
        {
            if (!Datos().Elements("aplicacion").Any(a => (string)a.Attribute("codigo") == aplicacionCodigo))
            {
                throw new Exception("Aplicación no registrada en maestros: " + aplicacionCodigo);
            }
            string token = Guid.NewGuid().ToString();
            lock (tokens)
            {
                tokens.Add(token);
            }
            return token;
        }

        /// <summary>Países.</summary>
        public WsPais[] Pais_Lista(string token)
        {
            ComprobarToken(token);
            return Datos().Elements("pais")
                .Select(p => new WsPais { ID_PAIS = (int)p.Attribute("id"), DESC_PAIS = (string)p.Attribute("nombre") })
                .ToArray();
        }

        /// <summary>Personas de una empresa ("" = cualquiera) cuyo nombre y apellidos contienen los textos dados.</summary>
        public WsPersona[] Persona_Lista(string token, string idEmpresa, string nombre, string apellido1,
            string apellido2, string a, string b, string c, string d)
        {
            ComprobarToken(token);
            return Datos().Elements("persona")
                .Select(p => new WsPersona
                {
                    ID_PERSONA = (int)p.Attribute("id"),
                    NOMBRE = (string)p.Attribute("nombre"),
                    APELLIDO1 = (string)p.Attribute("apellido1"),
                    APELLIDO2 = (string)p.Attribute("apellido2"),
                    EMAIL = (string)p.Attribute("email"),
                    PERSONA_PUESTO = ((string)p.Attribute("empresas")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(e => new WsPersonaPuesto { ID_EMPRESA = int.Parse(e) }).ToArray()
                })
                .Where(p => string.IsNullOrEmpty(idEmpresa) || p.PERSONA_PUESTO.Any(x => x.ID_EMPRESA.ToString() == idEmpresa))
                .Where(p => Contiene(p.NOMBRE, nombre) && Contiene(p.APELLIDO1, apellido1) && Contiene(p.APELLIDO2, apellido2))
                .ToArray();
        }

        #endregion

        #region Privados

        private static XElement Datos()
        {
            return XDocument.Load(Rutas.Fichero("Maestros.xml")).Root;
        }

        private static void ComprobarToken(string token)
        {
            lock (tokens)
            {
                if (token == null || !tokens.Contains(token))
                {
                    throw new Exception("Token no válido");
                }
            }
        }

        private static bool Contiene(string valor, string texto)
        {
            return string.IsNullOrEmpty(texto) || (valor ?? string.Empty).IndexOf(texto, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        #endregion
    }
}
