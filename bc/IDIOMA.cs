using System.Collections.Generic;
using System.Data;
using RALVAVEX.GRSalas.BC.Util;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>Idioma del sitio.</summary>
    public class IDIOMA
    {
        #region Propiedades

        public int ID_IDIOMA { get; set; }
        public string CULTURA { get; set; }
        public string DESC_IDIOMA { get; set; }

        #endregion

        #region Constructores

        /// <summary>Idioma vacío.</summary>
        public IDIOMA()
        {
        }

        /// <summary>Carga el idioma de esa cultura (p. ej. "es-ES"); si no existe, ID_IDIOMA queda 0.</summary>
        public IDIOMA(string cultura)
        {
            BaseDatos.Recorrer("SELECT * FROM idioma WHERE lower(cultura) = lower(@p0)", r => Llenar(r, this), cultura);
        }

        /// <summary>El idioma de una fila con id_idioma, cultura y desc_idioma (en <paramref name="idioma"/> o en uno nuevo).</summary>
        internal static IDIOMA Llenar(IDataRecord r, IDIOMA idioma = null)
        {
            idioma = idioma ?? new IDIOMA();
            idioma.ID_IDIOMA = (int)r["id_idioma"];
            idioma.CULTURA = (string)r["cultura"];
            idioma.DESC_IDIOMA = (string)r["desc_idioma"];
            return idioma;
        }

        #endregion

        #region Listados

        /// <summary>Idiomas por descripción.</summary>
        public static List<IDIOMA> Lista()
        {
            return Leer("desc_idioma");
        }

        /// <summary>Idiomas por identificador.</summary>
        public static List<IDIOMA> ListaByID()
        {
            return Leer("id_idioma");
        }

        private static List<IDIOMA> Leer(string orden)
        {
            return BaseDatos.Leer("SELECT * FROM idioma ORDER BY " + orden, r => Llenar(r));
        }

        #endregion
    }
}
