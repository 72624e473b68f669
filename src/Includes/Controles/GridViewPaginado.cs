using System.Collections;
using System.Linq;
using System.Web.UI.WebControls;

/// <summary>
/// GridView que pagina también listas que no son colecciones (los IQueryable del BC): el GridView
/// de Mono (como el de .NET) solo pagina un ICollection. Web.config lo pone en lugar de cada asp:GridView.
/// </summary>
public class GridViewPaginado : GridView
{
    /// <summary>Enlaza los datos, pasándolos antes a una lista si no son una colección.</summary>
    protected override void PerformDataBinding(IEnumerable data)
    {
        base.PerformDataBinding(data == null || data is ICollection ? data : data.Cast<object>().ToList());
    }
}
