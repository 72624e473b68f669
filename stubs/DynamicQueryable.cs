// Sustituye a la librería System.Linq.Dynamic (1.0.x, que NuGet ya no sirve): los miembros que usan
// las páginas, delegando en System.Linq.Dynamic.Core.
using System.Linq;

namespace System.Linq.Dynamic
{
    /// <summary>Extensiones de IQueryable no genérico.</summary>
    public static class DynamicQueryable
    {
        /// <summary>Número de elementos de la consulta.</summary>
        public static int Count(this IQueryable source)
        {
            return System.Linq.Dynamic.Core.DynamicQueryableExtensions.Count(source);
        }
    }
}
