/*
 * Shows and records the last exception stored for the current user, and only on first load.
 * Page_Load takes the exception from the session key "__LAST_ERROR__", or else from an application
 * entry keyed by the user's identity name plus that suffix. It shows the full text or a short
 * label, mails a report built by CreaStringException through EnvioCorreo, and writes a LogEntry.
 * Both stored copies are then removed, so a later visit does not report the same exception again.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net.Mail;

using Ralsara.Utils;
using Ralsara.LOG;
using Ralsara.Email;

public class Error : PageBase
{
    protected System.Web.UI.WebControls.Image Image1;
    protected Label lblDescError;

    protected void Page_Load(object sender, EventArgs e)
    {
        Exception excError = null;
        string error = string.Empty;

        if (!this.IsPostBack)
        {
            // The session copy wins. The application entry is keyed by identity name, so every
            // session running under the same name reads and removes the same entry.
            if (Session["__LAST_ERROR__"] != null)
            {
                excError = (Exception)Session["__LAST_ERROR__"];
            }
            else if (Application[this.Context.User.Identity.Name + "__LAST_ERROR__"] != null)
            {
                excError = (Exception)Application[this.Context.User.Identity.Name + "__LAST_ERROR__"];
            }

            if (excError != null)
            {
                error = excError.ToString();
                // The comparison is exact and case-sensitive: only "true" shows the full exception
                // text, while "True" or any other value shows just the short label.
                if (System.Configuration.ConfigurationManager.AppSettings["MostrarDetalleError"].ToString() == "true")
                {
                    lblDescError.Text = error;
                }
                else
                {
                    lblDescError.Text = "ERROR ";
                }
                
                // Mail goes out before logging. EnvioCorreo swallows its own failures, so the log
                // entry below is still built.
                EnvioCorreo(excError);
            }

            if (excError != null)
            {
                string strUsuario = string.Empty;

                // The session user's email identifies who hit the error, with "Desconocido" when
                // no user is in session.
                if (System.Web.HttpContext.Current.Session["USUARIO_SESION"] != null)
                    strUsuario = ((RALVAVEX.GRSalas.BC.USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL;
                else
                    strUsuario = "Desconocido";

                string source = "";
                string targetSite = "";

                // Source and target site are taken only from the inner exception. Without one,
                // placeholders are logged even though the outer exception carries its own values.
                if (excError.InnerException != null)
                {
                    source = Convert.ToString(excError.InnerException.Source);
                    targetSite = Convert.ToString(excError.InnerException.TargetSite);
                }
                else
                {
                    source = "Desconocido";
                    targetSite = "Desconocida";
                }

                // Only the constructor is called; the object is not kept afterwards.
                LogEntry log = new LogEntry(LogType.Excepcion, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                                            source, targetSite, strUsuario, error);
            }

            //borramos las variables de errores
            Session.Remove("__LAST_ERROR__");
            // Removal runs even when no exception was found, so stale entries cannot survive a
            // first load of this page.
            Application.Remove(this.Context.User.Identity.Name + "__LAST_ERROR__");
        }
    }

    /// <summary>
    /// Sends the report only when "EnviaErrorMail" converts to true and an exception is given. SMTP
    /// user, password, server, receiver and sender all come from app settings. Any exception from
    /// conversion, address parsing or sending is caught and dropped, so the error page still
    /// renders.
    /// </summary>
    private void EnvioCorreo(Exception ex)
    {
        try
        {
            string strSubject = "";

            if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["EnviaErrorMail"]) && ex != null)
            {
                smtpMail mail = new smtpMail(System.Configuration.ConfigurationManager.AppSettings["SmtpUsuario"],
                                             System.Configuration.ConfigurationManager.AppSettings["SmtpPw"],
                                             System.Configuration.ConfigurationManager.AppSettings["ServidorSmtp"]);
                MailAddress mReceptor = new MailAddress(System.Configuration.ConfigurationManager.AppSettings["ErrorMailReceptor"].ToString());

                mail.To.Add(mReceptor);
                mail.From = new MailAddress(System.Configuration.ConfigurationManager.AppSettings["ErrorMailEmisor"].ToString());
                mail.Body = CreaStringException(ex);
                // strSubject is empty, so the subject is the fixed prefix followed by the
                // "ErrorMailApliacion" setting.
                mail.Subject = strSubject + "Excepcion Lanzada en " + System.Configuration.ConfigurationManager.AppSettings["ErrorMailApliacion"];
                mail.SendMail();
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Builds the HTML mail body. Each field has a bold label, is separated from the previous one
    /// by two br tags, and ends with two newlines. The fields are time, URL, referrer, client
    /// address and host name, session user id and full name, and the exception's text, source,
    /// stack trace, target site, help link and inner exception. It needs a current HttpContext. Any
    /// exception while building returns an empty string instead.
    /// </summary>
    public static string CreaStringException(Exception ex)
    {
        System.Text.StringBuilder strBuilder = new System.Text.StringBuilder("");
        string strUsuario = "";
        string strIdUsuario = "";

        try
        {
            RALVAVEX.GRSalas.BC.USUARIO usuario = (RALVAVEX.GRSalas.BC.USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"];
            // Without a session user, both id and name stay empty, so that line reads just " - ".
            if (usuario != null)
            {
                strUsuario = usuario.NOMBRE + " " + usuario.APELLIDO1 + " " + usuario.APELLIDO2;
                strIdUsuario = usuario.ID_USUARIO.ToString();
            }

            strBuilder.AppendFormat("<b>FECHA / HORA --> </b> {0}{1}{1} ", DateTime.Now, Environment.NewLine);
            strBuilder.AppendFormat("<br /><br /><b>URL --> </b> {0}{1}{1} ", System.Web.HttpContext.Current.Request.Url, Environment.NewLine);
            strBuilder.AppendFormat("<br /><br /><b>URL ORIGEN --> </b> {0}{1}{1} ", System.Web.HttpContext.Current.Request.UrlReferrer, Environment.NewLine);
            strBuilder.AppendFormat("<br /><br /><b>DIRECCION HOST ORIGEN --> </b> {0}{1}{1} ", System.Web.HttpContext.Current.Request.UserHostAddress, Environment.NewLine);
            strBuilder.AppendFormat("<br /><br /><b>NOMBRE HOST ORIGEN --> </b> {0}{1}{1} ", System.Web.HttpContext.Current.Request.UserHostName, Environment.NewLine);
            strBuilder.AppendFormat("<br /><br /><b>Identificador y Usuario --> </b> {0} - {1}{2}{2} ", strIdUsuario, strUsuario, Environment.NewLine);
            strBuilder.AppendFormat("<br /><br /><b>EXCEPCION --> </b> {0}{1}{1} ", ex.ToString(), Environment.NewLine);
            strBuilder.AppendFormat("<br /><br /><b>SOURCE --> </b> {0}{1}{1} ", ex.Source, Environment.NewLine);
            strBuilder.AppendFormat("<br /><br /><b>STRACKTRACE --> </b> {0}{1}{1} ", ex.StackTrace, Environment.NewLine);
            strBuilder.AppendFormat("<br /><br /><b>TARGETSITE --> </b> {0}{1}{1} ", ex.TargetSite, Environment.NewLine);
            strBuilder.AppendFormat("<br /><br /><b>HELPLINK --> </b> {0}{1}{1} ", ex.HelpLink, Environment.NewLine);
            strBuilder.AppendFormat("<br /><br /><b>INNEREXCEPTION --> </b> {0}{1}{1} ", ex.InnerException, Environment.NewLine);

            return strBuilder.ToString();
        }
        catch
        {
            return "";
        }
    }
}
