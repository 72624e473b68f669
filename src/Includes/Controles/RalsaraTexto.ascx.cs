using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Caja de texto del sitio (envuelve el TextBox <c>txt</c>).
/// </summary>
public class Includes_Controles_RalsaraTexto : UserControl
{
    #region "Controles"

    /// <summary>Caja de texto.</summary>
    protected TextBox txt;

    #endregion

    #region "Propiedades"

    /// <summary>Texto.</summary>
    public string Text
    {
        get { return txt.Text; }
        set { txt.Text = value; }
    }

    /// <summary>Si se puede editar y se envía.</summary>
    public bool Enabled
    {
        get { return txt.Enabled; }
        set { txt.Enabled = value; }
    }

    /// <summary>Solo lectura (se envía, no se edita).</summary>
    public bool ReadOnly
    {
        get { return txt.ReadOnly; }
        set { txt.ReadOnly = value; }
    }

    /// <summary>Texto de ayuda.</summary>
    public string ToolTip
    {
        get { return txt.ToolTip; }
        set { txt.ToolTip = value; }
    }

    /// <summary>Modo (una línea, varias, contraseña).</summary>
    public TextBoxMode TextMode
    {
        get { return txt.TextMode; }
        set { txt.TextMode = value; }
    }

    /// <summary>Longitud máxima.</summary>
    public int MaxLength
    {
        get { return txt.MaxLength; }
        set { txt.MaxLength = value; }
    }

    #endregion

    #region "Métodos"

    /// <summary>Pone el foco en la caja.</summary>
    public new void Focus()
    {
        txt.Focus();
    }

    #endregion
}
