using System;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using RALVAVEX.GRSalas.BC;

/// <summary>
/// Inicio de sesión: formulario simple que envía correo, passwd e Idioma a Default.aspx.
/// </summary>
public class Login : PageBase
{
    #region "Controles"

    /// <summary>Motivo del error (Request["error"]).</summary>
    protected Label lblError;

    /// <summary>Opciones del desplegable de idiomas.</summary>
    protected Literal litIdiomas;

    #endregion

    #region "Eventos página"

    /// <summary>Termina el inicio de sesión anterior, rellena los idiomas (elegido el de la sesión, la cookie o el idioma por defecto)
    /// y muestra el error recibido.</summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //Sin usuario en la sesión, Default valida el correo y la contraseña que se envíen
        Session.Remove("USUARIO_SESION");

        if (!string.IsNullOrEmpty(Request["error"]))
        {
            lblError.Text = HttpUtility.HtmlEncode(Request["error"]);
            lblError.Visible = true;
        }

        HttpCookie cookie = Request.Cookies[CookieIdioma];
        string actual = Session["IDIOMA"] as string ?? (cookie != null ? cookie.Value : ConfigurationManager.AppSettings["IdiomaPorDefecto"]);
        StringBuilder opciones = new StringBuilder();
        foreach (IDIOMA idioma in IDIOMA.Lista())
        {
            opciones.AppendFormat("<option value=\"{0}\"{1}>{2}</option>", HttpUtility.HtmlAttributeEncode(idioma.CULTURA),
                idioma.CULTURA == actual ? " selected=\"selected\"" : string.Empty, HttpUtility.HtmlEncode(idioma.DESC_IDIOMA));
        }

        litIdiomas.Text = opciones.ToString();
    }

    #endregion
}
