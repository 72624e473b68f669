namespace RALVAVEX.GRSalas.BC
{
    /// <summary>Elemento de un desplegable: código y descripción.</summary>
    public class ElementoLista
    {
        /// <summary>Código.</summary>
        public int Codigo { get; set; }

        /// <summary>Texto mostrado.</summary>
        public string Descripcion { get; set; }
    }
}
