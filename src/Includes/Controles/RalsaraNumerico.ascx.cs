using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Caja numérica del sitio (envuelve el TextBox <c>txt</c>).
/// </summary>
public class Includes_Controles_RalsaraNumerico : UserControl
{
    #region "Controles"

    /// <summary>Caja de texto.</summary>
    protected TextBox txt;

    #endregion

    #region "Propiedades"

    /// <summary>Número escrito (null si está vacía o no es un número).</summary>
    public double? Numero
    {
        get
        {
            double valor;
            if (double.TryParse(txt.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out valor))
            {
                return valor;
            }

            return null;
        }
        set { txt.Text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty; }
    }

    #endregion
}
