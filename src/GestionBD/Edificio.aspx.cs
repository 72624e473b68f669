/*
 * Edits one building record. On first load, Page_Load takes the id handed over in session key
 * "ID", loads or creates an EDIFICIO, and keeps it under session key "EDIFICIO". InicializarCampos
 * then fills the time zone and country lists, and BuscaDatos copies the record into the controls.
 * Later actions read that session object back, ActualizaObjDatos copies the controls into it, and
 * Guardar or Borrar persists it before redirecting to the search page. When the building has
 * relations, deletion goes through a client-side confirm that calls a script EliminarRegistro, and
 * ExecuteEvent runs the server-side EliminarRegistro when the request's "__EVENTTARGET_FNC" equals
 * that name.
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
using System.Text;

public class Edificio : PageBase
{
    protected Includes_Toolbar ToolbarEdicion;
    protected Includes_Controles_RalsaraTexto txtCodigo;
    protected Includes_Controles_RalsaraTexto txtNombre;
    protected CheckBox chkBaja;
    protected DropDownList cboPais;
    protected DropDownList cboZonaHoraria;
    protected Includes_Controles_RalsaraTexto txtDireccion;
    protected Includes_Controles_RalsaraNumerico txtRepeticionVeces;
    protected Includes_Controles_RalsaraNumerico txtRepeticionDias;

    #region Page Load

    /// <summary>
    /// Carga de la página
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // IndexOf > 0 ignores a match at position 0. A null user agent yields null, which compares
        // as false, so adapters are kept.
        if (Request.UserAgent?.IndexOf("AppleWebKit") > 0 ||
            Request.UserAgent?.IndexOf("Unknown") > 0 ||
            Request.UserAgent?.IndexOf("Chrome") > 0)
        {
            Request.Browser.Adapters.Clear();
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A new session lacks the "ID" and "EDIFICIO" entries. Redirect with no second argument
        // ends the response, so nothing below runs.
        if (Session.IsNewSession)
        {
            Response.Redirect("SessionTimeOut.aspx");
        }

        // Permissions are checked against the raw URL before any posted event is executed.
        CompruebaPermisos(this.Page.Request.RawUrl.ToString());
        
        // Runs on every request, first load included, and before the IsPostBack branch. On first
        // load both values are null and fall to the default case. For "EliminarRegistro" it relies
        // on the "EDIFICIO" object left by an earlier request.
        ExecuteEvent(Request["__EVENTTARGET_FNC"], Request["__EVENTARGUMENT_FNC"]);

        if (!Page.IsPostBack)
        {
            txtNombre.Focus();
            
            int iIdEdificio;
            // No id in session means a new building, represented by id 0.
            if (GetSessionObject("ID") == null)
            {
                iIdEdificio = 0;
            }
            else
            {
                iIdEdificio = Convert.ToInt32(GetSessionObject("ID"));
            }


            // Removing "ID" makes the hand-off single use: a later fresh load without a new id
            // opens an empty form.
            Session.Remove("ID");

            RALVAVEX.GRSalas.BC.EDIFICIO obj;
            if (iIdEdificio == 0)
            {
                ToolbarEdicion.Eliminar = false;
                obj = new RALVAVEX.GRSalas.BC.EDIFICIO();

                // New buildings start as not deactivated.
                obj.BAJA = false;               
                
                SetSessionObject("EDIFICIO", obj);
            }
            else
            {
                ToolbarEdicion.Eliminar = true;
                obj = new RALVAVEX.GRSalas.BC.EDIFICIO(iIdEdificio);

                SetSessionObject("EDIFICIO", obj);
            }

            // The lists must be bound before BuscaDatos, which sets their selected values only
            // when they already have items.
            InicializarCampos();
            BuscaDatos();
        }

        // Runs on postbacks too, keeping the code field read-only on every request.
        EstablecerApariencia();
    }

    protected override void OnLoadComplete(EventArgs e)
    {
        // Both delete controls get a browser confirm whose result is returned from onclick. The
        // resource text is placed inside single quotes in the script.
        ToolbarEdicion.BotonEliminar.Attributes.Add("onclick", "return confirm('" + Resources.Resource.ConfirmarEliminacionEdificio + "')");
        ToolbarEdicion.LinkEliminar.Attributes.Add("onclick", "return confirm('" + Resources.Resource.ConfirmarEliminacionEdificio + "')");
    }

    #endregion

    #region "Métodos Privados"

    /// <summary>
    /// Binds time zones with an empty-valued prompt on top. Countries come from session
    /// "PAISES_SESION". Without them, the list holds only a prompt valued "-1". Either way an
    /// unchosen country ends as ID_PAIS -1 in ActualizaObjDatos: "" maps to -1 directly and "-1"
    /// parses to -1. Deactivated buildings cannot be deleted. Errors are rethrown as a plain
    /// Exception carrying only the message, so the original type and stack trace are lost.
    /// </summary>
    private void InicializarCampos()
    {
        try
        {
            cboZonaHoraria.DataSource = TIME_ZONE.Listar();
            cboZonaHoraria.DataValueField = "Codigo";
            cboZonaHoraria.DataTextField = "Descripcion";
            cboZonaHoraria.DataBind();
            cboZonaHoraria.Items.Insert(0, new ListItem(Resources.Resource.Seleccione.ToString(), ""));
            
            RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPais[] vPaises = (RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPais[])GetSessionObject("PAISES_SESION");
            if (vPaises != null)
            {
                cboPais.Items.Clear();
                cboPais.DataSource = vPaises;
                cboPais.DataValueField = "ID_PAIS";
                cboPais.DataTextField = "DESC_PAIS";
                cboPais.DataBind();
                cboPais.Items.Insert(0, new ListItem(Resources.Resource.Seleccione, ""));
            }
            else
            {
                cboPais.Items.Clear();
                cboPais.Items.Insert(0, new ListItem(Resources.Resource.Seleccione, "-1"));
            }

            RALVAVEX.GRSalas.BC.EDIFICIO obj = (RALVAVEX.GRSalas.BC.EDIFICIO)GetSessionObject("EDIFICIO");
            if (obj.BAJA)
                ToolbarEdicion.Eliminar = false;
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Devuelve el aspecto de la página
    /// </summary>
    private void EstablecerApariencia()
    {
        this.Page.Title = this.rmGlobal("GestionEdificios");
        ToolbarEdicion.Titulo = this.rmGlobal("GestionEdificios");

        txtCodigo.Enabled = false;
    }

    /// <summary>
    /// Only "EliminarRegistro" triggers an action; an empty target or any other value does nothing.
    /// </summary>
    public void ExecuteEvent(string eventTarget, string eventArg)
    {
        if (eventTarget != string.Empty)
        {
            switch (eventTarget)
            {
                case "EliminarRegistro":
                    EliminarRegistro();
                    break;
                default:
                    break;
            }
        }
    }
    
    /// <summary>
    /// Busca los datos del edificio en cuestión en caso de que no sea nuevo
    /// </summary>
    private void BuscaDatos()
    {
        // Without a session building, the user is sent back to the search page. A new building
        // only clears the code field, leaving the other controls at their defaults.
        RALVAVEX.GRSalas.BC.EDIFICIO obj = (RALVAVEX.GRSalas.BC.EDIFICIO)GetSessionObject("EDIFICIO");
        
        if (obj != null)
        {
            //Se comprueba si es nuevo
            if (obj.ID_EDIFICIO == 0)
            {
                txtCodigo.Text = "";   
            }
            else
            {
                txtCodigo.Text = obj.ID_EDIFICIO.ToString();
                chkBaja.Checked = obj.BAJA;
                txtNombre.Text = obj.DESC_EDIFICIO;

                txtDireccion.Text = obj.DIRECCION;
                // Null repetition values leave the numeric control empty rather than showing zero.
                if (obj.REPETICION_DIAS != null)
                    txtRepeticionDias.Numero = (double)obj.REPETICION_DIAS;
                else
                    txtRepeticionDias.Numero = null;
                if (obj.REPETICION_VECES != null)
                    txtRepeticionVeces.Numero = (double)obj.REPETICION_VECES;
                else
                    txtRepeticionVeces.Numero = null;

                // A selection is attempted only when the list has items. For a building with
                // ID_PAIS 34, this selects the item whose value is "34".
                if (cboPais.Items.Count > 0)
                {
                    cboPais.SelectedValue = obj.ID_PAIS.ToString();
                }
                if (cboZonaHoraria.Items.Count > 0)
                {
                    cboZonaHoraria.SelectedValue = obj.ID_TIME_ZONE.ToString();
                }
            }
        }
        else
            Response.Redirect("BuscarEdificio.aspx?existeFiltro=true");
    }

    /// <summary>
    /// Actualiza el objeto que se guarda en la sesión para luego hacer las comprobaciones pertinentes al usuario
    /// </summary>
    /// <param name="obj"></param>
    private void ActualizaObjDatos(RALVAVEX.GRSalas.BC.EDIFICIO obj)
    {
        if (txtCodigo.Text == "")
            obj.ID_EDIFICIO = 0;
        else
            obj.ID_EDIFICIO = Convert.ToInt32(txtCodigo.Text);

        obj.DESC_EDIFICIO = txtNombre.Text;
        obj.DIRECCION = txtDireccion.Text;
        obj.BAJA = chkBaja.Checked;
        // The control's double is turned into text and parsed as int. For example, 7 becomes "7"
        // and then REPETICION_DIAS 7.
        if (txtRepeticionDias.Numero != null)
            obj.REPETICION_DIAS = int.Parse(txtRepeticionDias.Numero.Value.ToString());
        else
            obj.REPETICION_DIAS = null;
        if (txtRepeticionVeces.Numero != null)
            obj.REPETICION_VECES = int.Parse(txtRepeticionVeces.Numero.ToString());
        else
            obj.REPETICION_VECES = null;

        // An empty selection, which is the prompt item, is stored as -1, the same as the "-1"
        // fallback prompt.
        if (cboPais.SelectedValue != String.Empty)
            obj.ID_PAIS = int.Parse(cboPais.SelectedValue);
        else
            obj.ID_PAIS = -1;

        if (cboZonaHoraria.SelectedValue != String.Empty)
            obj.ID_TIME_ZONE = int.Parse(cboZonaHoraria.SelectedValue);
        else
            obj.ID_TIME_ZONE = -1;

       
        SetSessionObject("EDIFICIO", obj);
    }

    #endregion

    #region Eventos Toolbar

    /// <summary>
    /// Método que se invoca cuando hay que salir de la ventana de edición
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Salir_Click(object sender, EventArgs e)
    {
        Response.Redirect("BuscarEdificio.aspx?existeFiltro=true");
    }

    /// <summary>
    /// Método que se invoca cuando se tercia guardar cualquier cambio que se haya realizado
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Guardar_Click(object sender, EventArgs e)
    {
        GrabaDatos();
    }

    /// <summary>
    /// Método que se invoca cuando se quiere eliminar el registro de la base de datos
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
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
        // The form is copied into the session object before saving. Only BusinessException is
        // caught and shown as a message; the redirect after a successful save ends the response.
        RALVAVEX.GRSalas.BC.EDIFICIO obj = (RALVAVEX.GRSalas.BC.EDIFICIO)GetSessionObject("EDIFICIO");
        ActualizaObjDatos(obj);

        try
        {
            obj.Guardar();
            Response.Redirect("BuscarEdificio.aspx?existeFiltro=true", true);
        }
        catch (BusinessException ex)
        {
            MostrarMensajeError(ex.Message);
        }
    }

    /// <summary>
    /// Método que comprueba si el registro se puede eliminar, y en caso afirmativo lo elimina físicamente de base de datos
    /// </summary>
    private void BorraDatos()
    {
        try
        {
            RALVAVEX.GRSalas.BC.EDIFICIO obj = (RALVAVEX.GRSalas.BC.EDIFICIO)GetSessionObject("EDIFICIO");
            ActualizaObjDatos(obj);

            if (txtCodigo.Text == string.Empty)
            {
                MostrarAviso(this.rmGlobal("EliminarRegistroCreado"));
                ToolbarEdicion.Eliminar = false;
            }
            else
            {
                if (obj.ExisteRelaciones())
                {
                    StringBuilder sbFunction = new StringBuilder();
                    sbFunction.Append("\n<script language='javascript'>\n");
                    sbFunction.Append("function setMensajeEliminar() {");
                    sbFunction.Append("  if(confirm('" + Resources.Resource.ExistenRelacionesDeseaEliminarEdificio + "')){ EliminarRegistro();}else{return false;}");
                    sbFunction.Append("}");
                    sbFunction.Append("window.setTimeout('setMensajeEliminar()', 1);\n");
                    sbFunction.Append("</script>\n");
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), this.ClientID + "_setMensajeEliminar", sbFunction.ToString(), false);
                }                   
                else
                {
                    obj.Borrar();
                    Response.Redirect("BuscarEdificio.aspx?existeFiltro=true", true);
                }
            }
        }
        catch (BusinessException ex)
        {
            MostrarMensajeError("<UL>" + ex.Message + "</UL>");
        }
    }

    /// <summary>
    /// Deletes the session building as last stored, without copying form values or checking
    /// relations; those were handled by BorraDatos before the confirmation.
    /// </summary>
    private void EliminarRegistro()
    {
        try
        {
            RALVAVEX.GRSalas.BC.EDIFICIO obj = (RALVAVEX.GRSalas.BC.EDIFICIO)GetSessionObject("EDIFICIO");
            
            obj.Borrar();
            Response.Redirect("BuscarEdificio.aspx?existeFiltro=true", true);
        }
        catch (BusinessException ex)
        {
            MostrarMensajeError("<UL>" + ex.Message + "</UL>");
        }
    }

    #endregion
}
