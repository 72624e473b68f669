/*
 * Edits one user record with the same flow as the building page. An id handed over in session "ID"
 * selects an existing user, or else a new active USUARIO is created. The object is kept in session
 * "USUARIO" across postbacks. Controls are copied into it before Guardar or Borrar, and both
 * redirect to the user search page on success. There is no posted-event dispatch or relation
 * check, so deleting a saved user calls Borrar directly.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Ralsara.Utils;
using RALVAVEX.GRSalas.BC;
using Ralsara.ExceptionManagement;

public class Usuario : PageBase
{
    protected Includes_Toolbar ToolbarEdicion;
    protected Includes_Controles_RalsaraTexto txtCodigo;
    protected CheckBox chkActivo;
    protected Includes_Controles_RalsaraTexto txtNombre;
    protected Includes_Controles_RalsaraTexto txtApellido1;
    protected Includes_Controles_RalsaraTexto txtApellido2;
    protected Includes_Controles_RalsaraTexto txtEmail;
    protected Includes_Controles_RalsaraTexto txtObservaciones;

    #region Page Load

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Adapters are cleared only when one of these names appears after the first character of a
        // non-null user agent.
        if (Request.UserAgent?.IndexOf("AppleWebKit") > 0 ||
            Request.UserAgent?.IndexOf("Unknown") > 0 ||
            Request.UserAgent?.IndexOf("Chrome") > 0)
        {
            Request.Browser.Adapters.Clear();
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A new session cannot hold the "USUARIO" object, so the user is sent to the timeout page
        // and the rest of the load does not run.
        if (Session.IsNewSession)
        {
            Response.Redirect("SessionTimeOut.aspx");
        }

        CompruebaPermisos(this.Page.Request.RawUrl.ToString());

        if (!Page.IsPostBack)
        {
            txtNombre.Focus();

            int iIdUsuario;
            if (GetSessionObject("ID") == null)
            {
                iIdUsuario = 0;
            }
            else
            {
                iIdUsuario = Convert.ToInt32(GetSessionObject("ID"));
            }


            // The id is single use: reloading without a new id starts a new user.
            Session.Remove("ID");

            RALVAVEX.GRSalas.BC.USUARIO obj;
            if (iIdUsuario == 0)
            {
                ToolbarEdicion.Eliminar = false;
                obj = new RALVAVEX.GRSalas.BC.USUARIO();

                // New users start active.
                obj.ACTIVO = true;
                
                SetSessionObject("USUARIO", obj);
            }
            else
            {
                ToolbarEdicion.Eliminar = true;
                obj = new RALVAVEX.GRSalas.BC.USUARIO(iIdUsuario);

                SetSessionObject("USUARIO", obj);
            }

            BuscaDatos();
        }

        // Runs on postbacks too, keeping the code field read-only.
        EstablecerApariencia();
    }

    /// <summary>
    /// Devuelve el aspecto de la página
    /// </summary>
    private void EstablecerApariencia()
    {
        this.Page.Title = this.rmGlobal("GestionUsuarios");
        ToolbarEdicion.Titulo = this.rmGlobal("GestionUsuarios");

        txtCodigo.Enabled = false;
    }

    #endregion

    #region "Métodos Privados"

    /// <summary>
    /// Busca los datos del usuario en cuestión en caso de que no sea nuevo
    /// </summary>
    private void BuscaDatos()
    {
        //se obtiene el usuario
        RALVAVEX.GRSalas.BC.USUARIO obj = (RALVAVEX.GRSalas.BC.USUARIO)GetSessionObject("USUARIO");
        // A missing session user, such as after the session entry was lost, sends the user back to
        // the search page.
        if (obj != null)
        {
            //Se comprueba si es nuevo
            if (obj.ID_USUARIO == 0)
            {
                txtCodigo.Text = "";
            }
            else
            {
                txtCodigo.Text = obj.ID_USUARIO.ToString();
                txtNombre.Text = obj.NOMBRE;
                txtApellido1.Text = obj.APELLIDO1;
                txtApellido2.Text = obj.APELLIDO2;
                txtEmail.Text = obj.EMAIL;
                chkActivo.Checked = obj.ACTIVO;
                txtObservaciones.Text = obj.OBSERVACIONES;
            }
        }
        else
            Response.Redirect("BuscarUsuario.aspx?existeFiltro=true");
    }

    /// <summary>
    /// Copies the form into the session user and stores it again. Observations are cut to their
    /// first 500 characters, so a 620-character text keeps only characters 1 to 500.
    /// </summary>
    private void ActualizaObjDatos(RALVAVEX.GRSalas.BC.USUARIO obj)
    {
        if (txtCodigo.Text == "")
            obj.ID_USUARIO = 0;
        else
            obj.ID_USUARIO = Convert.ToInt32(txtCodigo.Text);

        obj.NOMBRE = txtNombre.Text;
        obj.APELLIDO1 = txtApellido1.Text;
        obj.APELLIDO2 = txtApellido2.Text;
        obj.EMAIL = txtEmail.Text;
        obj.ACTIVO = chkActivo.Checked;
        if (txtObservaciones.Text.Length > 500)
            obj.OBSERVACIONES = txtObservaciones.Text.Substring(0, 500);
        else
            obj.OBSERVACIONES = txtObservaciones.Text;

        SetSessionObject("USUARIO", obj);
    }

    #endregion

    #region Eventos Toolbar

    protected void Salir_Click(object sender, EventArgs e)
    {
        Response.Redirect("BuscarUsuario.aspx?existeFiltro=true");
    }

    protected void Guardar_Click(object sender, EventArgs e)
    {
        GrabaDatos();
    }

    protected void Eliminar_Click(object sender, EventArgs e)
    {
        BorraDatos();
    }

    #endregion

    #region Métodos de Acceso a datos

    /// <summary>
    /// Método utilizado para actualizar en base de datos los datos que se han cambiado
    /// </summary>
    private void GrabaDatos()
    {
        // Only BusinessException is caught, and its message is shown on the page. The redirect
        // after saving ends the response.
        RALVAVEX.GRSalas.BC.USUARIO obj = (RALVAVEX.GRSalas.BC.USUARIO)GetSessionObject("USUARIO");
        ActualizaObjDatos(obj);

        try
        {
            obj.Guardar();
            Response.Redirect("BuscarUsuario.aspx?existeFiltro=true", true);
        }
        catch (BusinessException ex)
        {
            MostrarMensajeError(ex.Message);
        }
    }

    /// <summary>
    /// An empty code means the user was never saved, so only a warning is shown and delete is
    /// hidden. Otherwise the user is deleted and the page redirects, with business errors shown
    /// wrapped in a UL element.
    /// </summary>
    private void BorraDatos()
    {
        try
        {
            RALVAVEX.GRSalas.BC.USUARIO obj = (RALVAVEX.GRSalas.BC.USUARIO)GetSessionObject("USUARIO");
            ActualizaObjDatos(obj);
            
            if (txtCodigo.Text == string.Empty)
            {
                MostrarAviso(this.rmGlobal("EliminarRegistroCreado"));
                ToolbarEdicion.Eliminar = false;
            }
            else
            {
                obj.Borrar();
                Response.Redirect("BuscarUsuario.aspx?existeFiltro=true", true);
            }
        }
        catch (BusinessException ex)
        {
            MostrarMensajeError("<UL>" + ex.Message + "</UL>");
        }
    }

    #endregion
}
