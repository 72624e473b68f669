using System;
using System.Security.Principal;
using System.Web;

/// <summary>
/// Aplicación: principal anónimo y errores no controlados (a Error.aspx).
/// </summary>
public class Global : HttpApplication
{
    #region "Eventos aplicación"

    /// <summary>Las peticiones anónimas también tienen un usuario (de nombre vacío).</summary>
    protected void Application_PostAuthenticateRequest(object sender, EventArgs e)
    {
        if (Context.User == null)
        {
            Context.User = new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
        }
    }

    /// <summary>
    /// Guarda el error donde lo lee Error.aspx (la sesión o, sin ella, la aplicación con el
    /// nombre del usuario) y lleva allí al navegador. Las páginas que no existen siguen siendo un 404.
    /// </summary>
    protected void Application_Error(object sender, EventArgs e)
    {
        Exception error = Server.GetLastError();
        HttpException errorHttp = error as HttpException;
        if (error == null || (errorHttp != null && errorHttp.GetHttpCode() == 404))
        {
            return;
        }

        if (Context.Session != null)
        {
            Context.Session["__LAST_ERROR__"] = error;
        }
        else
        {
            string usuario = Context.User != null ? Context.User.Identity.Name : string.Empty;
            Application[usuario + "__LAST_ERROR__"] = error;
        }

        Server.ClearError();
        Response.Redirect("~/Error.aspx", false);
    }

    #endregion
}
