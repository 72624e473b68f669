using System;
using System.Configuration;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RALVAVEX.GRSalas.BC.WSRalvavexBuscador;

/// <summary>
/// Página base de todas las páginas del sitio: sesión, idioma, avisos y comprobación del usuario.
/// </summary>
public class PageBase : Page
{
    #region "Constantes"

    /// <summary>Nombre de la cookie que guarda el idioma elegido.</summary>
    protected const string CookieIdioma = "GRSalasIdioma";

    #endregion

    #region "Sesión"

    /// <summary>Devuelve el objeto guardado en la sesión con esa clave (null si no hay).</summary>
    public object GetSessionObject(string clave)
    {
        return Session[clave];
    }

    /// <summary>Guarda un objeto en la sesión con esa clave.</summary>
    public void SetSessionObject(string clave, object valor)
    {
        Session[clave] = valor;
    }

    /// <summary>Sin usuario en la sesión, manda a identificarse.</summary>
    public void CompruebaUsuario()
    {
        if (GetSessionObject("USUARIO_SESION") == null)
        {
            Response.Redirect("~/Login.aspx");
        }
    }

    /// <summary>Permisos de las páginas de edición: basta con un usuario identificado.</summary>
    public void CompruebaPermisos(string rawUrl)
    {
        CompruebaUsuario();
    }

    #endregion

    #region "Idioma"

    /// <summary>Texto de los recursos globales en el idioma de la sesión.</summary>
    public string rmGlobal(string clave)
    {
        return Resources.Resource.ResourceManager.GetString(clave, CultureInfo.CurrentUICulture);
    }

    /// <summary>
    /// Trae el idioma de la cookie a la sesión. Con <paramref name="siempre"/> a false la cookie
    /// solo se usa si la petición no elige idioma (campo Idioma del inicio de sesión).
    /// Sin cookie, la sesión sin idioma toma el idioma por defecto cuando <paramref name="siempre"/>.
    /// </summary>
    public void GetCookies(bool siempre)
    {
        if (!siempre && !string.IsNullOrEmpty(Request.Form["Idioma"]))
        {
            return;
        }

        HttpCookie cookie = Request.Cookies[CookieIdioma];
        if (cookie != null && !string.IsNullOrEmpty(cookie.Value))
        {
            Session["IDIOMA"] = cookie.Value;
        }
        else if (siempre && Session["IDIOMA"] == null)
        {
            Session["IDIOMA"] = ConfigurationManager.AppSettings["IdiomaPorDefecto"];
        }
    }

    /// <summary>Guarda el idioma de la sesión en la cookie (un año).</summary>
    public void SetCookies()
    {
        if (Session["IDIOMA"] != null)
        {
            HttpCookie cookie = new HttpCookie(CookieIdioma, Session["IDIOMA"].ToString());
            cookie.Expires = DateTime.Now.AddYears(1);
            Response.Cookies.Set(cookie);
        }
    }

    /// <summary>Cultura de la petición según el idioma de la sesión (sin él, el idioma por defecto).</summary>
    protected override void InitializeCulture()
    {
        object idioma = (Context.Session != null ? Context.Session["IDIOMA"] : null) ?? ConfigurationManager.AppSettings["IdiomaPorDefecto"];
        if (idioma != null)
        {
            try
            {
                CultureInfo cultura = new CultureInfo(idioma.ToString());
                Thread.CurrentThread.CurrentUICulture = cultura;
                Thread.CurrentThread.CurrentCulture = cultura;
            }
            catch (CultureNotFoundException)
            {
            }
        }

        base.InitializeCulture();
    }

    #endregion

    #region "Maestros"

    /// <summary>
    /// Pide al servicio de maestros un token (ID_TOKEN_SESION) y los países (PAISES_SESION).
    /// Si falla, PAISES_SESION queda a null y ID_TOKEN guarda el motivo.
    /// Sin <paramref name="renovar"/>, un token ya guardado se conserva.
    /// </summary>
    public void ValidarRALVAVEXMaster(bool renovar, string aplicacionCodigo, string aplicacionNombre, string url)
    {
        try
        {
            ServiceRalvavexMasterBD servicio = new ServiceRalvavexMasterBD();
            string token = renovar ? null : (string)GetSessionObject("ID_TOKEN_SESION");
            if (string.IsNullOrEmpty(token))
            {
                token = servicio.ObtenerToken(aplicacionCodigo, aplicacionNombre, url);
            }

            SetSessionObject("ID_TOKEN_SESION", token);
            SetSessionObject("PAISES_SESION", servicio.Pais_Lista(token));
        }
        catch (Exception ex)
        {
            SetSessionObject("PAISES_SESION", null);
            SetSessionObject("ID_TOKEN", ex.Message);
        }
    }

    #endregion

    #region "Servidor"

    /// <summary>
    /// Utilidades del servidor de la petición. Mono rechaza en Server.Transfer una ruta con ':' aunque
    /// esté en la consulta ("Invalid path.") y lee mal sus letras no ASCII: este envoltorio las escapa.
    /// </summary>
    public new ServidorPagina Server
    {
        get { return new ServidorPagina(Context.Server); }
    }

    #endregion

    #region "Listas"

    /// <summary>Elige en la lista el elemento de ese valor, si está en ella (un edificio o una sala de baja no están).</summary>
    public void Seleccionar(ListControl lista, object valor)
    {
        if (lista.Items.FindByValue(valor.ToString()) != null)
        {
            lista.SelectedValue = valor.ToString();
        }
    }

    #endregion

    #region "Avisos"

    /// <summary>Muestra un aviso (texto) en la zona de avisos de la página.</summary>
    public void MostrarAviso(string texto)
    {
        Mostrar("lblAviso", (texto ?? string.Empty).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
    }

    /// <summary>Muestra un error (HTML) en la zona de errores de la página.</summary>
    public void MostrarMensajeError(string html)
    {
        Mostrar("lblError", html);
    }

    private void Mostrar(string id, string html)
    {
        Label etiqueta = (Master != null ? Master.FindControl(id) : FindControl(id)) as Label;
        if (etiqueta != null)
        {
            etiqueta.Text = html;
            etiqueta.Visible = true;
        }
    }

    #endregion
}

/// <summary>
/// HttpServerUtility de PageBase.Server: Transfer que Mono acepta con ':' en la consulta.
/// </summary>
public class ServidorPagina
{
    private readonly HttpServerUtility servidor;

    /// <summary>Envuelve las utilidades del servidor de la petición.</summary>
    public ServidorPagina(HttpServerUtility servidor)
    {
        this.servidor = servidor;
    }

    /// <summary>Transfiere la petición a otra página (los ':' y las letras no ASCII de la consulta, escapados).</summary>
    public void Transfer(string ruta, bool conservarFormulario)
    {
        int consulta = ruta.IndexOf('?');
        if (consulta >= 0)
        {
            ruta = ruta.Substring(0, consulta) + Regex.Replace(ruta.Substring(consulta), "[:\u0080-\uFFFF]+", m => Uri.EscapeDataString(m.Value));
        }

        servidor.Transfer(ruta, conservarFormulario);
    }
}
