using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RALVAVEX.GRSalas.BC;
using Ralsara.ExceptionManagement;

/// <summary>
/// Edición de una sala: la que BuscarSala deja en la sesión ("ID"), o una nueva.
/// </summary>
public class Sala : PageBase
{
    protected Includes_Toolbar ToolbarEdicion;
    protected Includes_Controles_RalsaraTexto txtCodigo;
    protected Includes_Controles_RalsaraTexto txtNombre;
    protected DropDownList cboPais;
    protected DropDownList cboEdificio;
    protected DropDownList cboTipoSala;
    protected CheckBox chkVideo;
    protected CheckBox chkAudiovisual;
    protected Includes_Controles_RalsaraTexto txtResponsable;
    protected CheckBoxList cblTiposRecurso;
    protected CheckBox chkBaja;

    #region Page Load

    /// <summary>
    /// Carga de la página
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // A null UserAgent makes every test false, and a match at index 0 does not count because
        // the test is greater than 0. For agents that match, clearing the adapters makes controls
        // render without any browser-specific control adapter.
        if (Request.UserAgent?.IndexOf("AppleWebKit") > 0 ||
            Request.UserAgent?.IndexOf("Unknown") > 0 ||
            Request.UserAgent?.IndexOf("Chrome") > 0)
        {
            Request.Browser.Adapters.Clear();
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session.IsNewSession)
        {
            // Redirect ends the response here, so a new session never reaches the permission check
            // or the edit code.
            Response.Redirect("SessionTimeOut.aspx");
        }

        CompruebaPermisos(this.Page.Request.RawUrl.ToString());

        // This runs on every request, before the first-load block, so a posted "EliminarRegistro"
        // is handled before anything is rebound.
        ExecuteEvent(Request["__EVENTTARGET_FNC"], Request["__EVENTARGUMENT_FNC"]);

        if (!Page.IsPostBack)
        {
            txtNombre.Focus();

            int iIdSala;
            // No ID in the session means a new sala, with ID 0.
            if (GetSessionObject("ID") == null)
            {
                iIdSala = 0;
            }
            else
            {
                iIdSala = Convert.ToInt32(GetSessionObject("ID"));
            }

            // The ID is removed once read, so reloading without going through BuscarSala opens a
            // new sala. Later postbacks work on "SALA" instead.
            Session.Remove("ID");

            RALVAVEX.GRSalas.BC.SALA obj;
            if (iIdSala == 0)
            {
                ToolbarEdicion.Eliminar = false;
                obj = new RALVAVEX.GRSalas.BC.SALA();
            }
            else
            {
                ToolbarEdicion.Eliminar = true;
                obj = new RALVAVEX.GRSalas.BC.SALA(iIdSala);
            }

            // Later postbacks read and update this session object. InicializarCampos reads it too,
            // so it must be stored first.
            SetSessionObject("SALA", obj);

            // This must come before BuscaDatos, which selects values in the lists filled here.
            InicializarCampos();
            BuscaDatos();
        }

        // This runs on postbacks too, so the code box is disabled on every request.
        EstablecerApariencia();
    }

    protected override void OnLoadComplete(EventArgs e)
    {
        // If the confirm returns false, the browser does not send the delete postback.
        ToolbarEdicion.BotonEliminar.Attributes.Add("onclick", "return confirm('" + rmGlobal("ConfirmarEliminacionSala") + "')");
    }

    #endregion

    #region "Métodos Privados"

    private void InicializarCampos()
    {
        try
        {
            WSRalvavexBuscador.WsPais[] vPaises = (WSRalvavexBuscador.WsPais[])GetSessionObject("PAISES_SESION");
            cboPais.Items.Clear();
            if (vPaises != null)
            {
                cboPais.DataSource = vPaises;
                cboPais.DataValueField = "ID_PAIS";
                cboPais.DataTextField = "DESC_PAIS";
                cboPais.DataBind();
            }
            // The placeholder has the value "", so SelectedValue is "" until a country is chosen,
            // and no buildings are listed.
            cboPais.Items.Insert(0, new ListItem(Resources.Resource.Seleccione, ""));
            RellenaEdificios(cboPais.SelectedValue);

            // Items are added without clearing the list. This is only reached on the first load,
            // so they are not doubled.
            cboTipoSala.Items.Add(new ListItem(Resources.Resource.Normal, "N"));
            cboTipoSala.Items.Add(new ListItem(Resources.Resource.Formacion, "F"));
            cboTipoSala.Items.Add(new ListItem(Resources.Resource.Especial, "E"));

            //Tipos de recurso con su descripción en el idioma de la sesión
            IDIOMA idi = new IDIOMA(GetSessionObject("IDIOMA").ToString());
            cblTiposRecurso.DataSource = TIPO_RECURSO.Listar_LeftJoin(idi.ID_IDIOMA);
            cblTiposRecurso.DataValueField = "Codigo";
            cblTiposRecurso.DataTextField = "Descripcion";
            cblTiposRecurso.DataBind();

            RALVAVEX.GRSalas.BC.SALA obj = (RALVAVEX.GRSalas.BC.SALA)GetSessionObject("SALA");
            // A sala already marked BAJA cannot be deleted, whatever Page_Load set.
            if (obj.BAJA)
                ToolbarEdicion.Eliminar = false;
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Edificios (no de baja) del país elegido
    /// </summary>
    private void RellenaEdificios(string idPais)
    {
        cboEdificio.Items.Clear();
        // An empty country lists no buildings. A non-numeric value makes int.Parse throw.
        if (idPais != string.Empty)
        {
            cboEdificio.DataSource = EDIFICIO.ListarEdificios(string.Empty, false, int.Parse(idPais), null);
            cboEdificio.DataValueField = "ID_EDIFICIO";
            cboEdificio.DataTextField = "DESC_EDIFICIO";
            cboEdificio.DataBind();
        }
        // The placeholder is inserted after DataBind so it stays first.
        cboEdificio.Items.Insert(0, new ListItem(Resources.Resource.Seleccione, ""));
    }

    protected void cboPais_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Rebuilding the list drops the building chosen before.
        RellenaEdificios(cboPais.SelectedValue);
    }

    /// <summary>
    /// Devuelve el aspecto de la página
    /// </summary>
    private void EstablecerApariencia()
    {
        this.Page.Title = this.rmGlobal("GestionSalas");
        ToolbarEdicion.Titulo = this.rmGlobal("GestionSalas");

        // The code is the sala ID, shown read-only. An empty box marks an unsaved sala in
        // ActualizaObjDatos and BorraDatos.
        txtCodigo.Enabled = false;
    }

    public void ExecuteEvent(string eventTarget, string eventArg)
    {
        // A missing target arrives as null, passes this test and falls to default.
        if (eventTarget != string.Empty)
        {
            switch (eventTarget)
            {
                case "EliminarRegistro":
                    // This deletes without the relation check that BorraDatos makes.
                    EliminarRegistro();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Busca los datos de la sala en cuestión en caso de que no sea nueva
    /// </summary>
    private void BuscaDatos()
    {
        RALVAVEX.GRSalas.BC.SALA obj = (RALVAVEX.GRSalas.BC.SALA)GetSessionObject("SALA");

        if (obj != null)
        {
            //Se comprueba si es nueva
            if (obj.ID_SALA == 0)
            {
                txtCodigo.Text = "";
            }
            else
            {
                txtCodigo.Text = obj.ID_SALA.ToString();
                txtNombre.Text = obj.DESC_SALA;
                chkBaja.Checked = obj.BAJA;
                chkVideo.Checked = obj.VIDEO;
                chkAudiovisual.Checked = obj.AUDIOVISUAL;
                txtResponsable.Text = obj.EMAIL_RESPONSABLE;
                // The items already exist, so a TIPO_SALA other than N, F or E makes this setter
                // throw ArgumentOutOfRangeException.
                cboTipoSala.SelectedValue = obj.TIPO_SALA;

                //País y edificio de la sala (si el edificio ya es de baja no está en la lista)
                Seleccionar(cboPais, new EDIFICIO(obj.ID_EDIFICIO).ID_PAIS);
                // The building list must be rebuilt for the sala's country before its building can
                // be selected.
                RellenaEdificios(cboPais.SelectedValue);
                Seleccionar(cboEdificio, obj.ID_EDIFICIO);

                foreach (ListItem item in cblTiposRecurso.Items)
                {
                    // Item values are resource type codes parsed as int. Codes not in
                    // TIPOS_RECURSO are left unchecked.
                    item.Selected = obj.TIPOS_RECURSO.Contains(int.Parse(item.Value));
                }
            }
        }
        else
            Response.Redirect("BuscarSala.aspx?existeFiltro=true");
    }

    /// <summary>
    /// Actualiza el objeto que se guarda en la sesión para luego hacer las comprobaciones pertinentes al usuario
    /// </summary>
    /// <param name="obj"></param>
    private void ActualizaObjDatos(RALVAVEX.GRSalas.BC.SALA obj)
    {
        // An empty code means the sala was never saved, so the ID is 0.
        if (txtCodigo.Text == "")
            obj.ID_SALA = 0;
        else
            obj.ID_SALA = Convert.ToInt32(txtCodigo.Text);

        obj.DESC_SALA = txtNombre.Text;
        obj.BAJA = chkBaja.Checked;
        obj.VIDEO = chkVideo.Checked;
        obj.AUDIOVISUAL = chkAudiovisual.Checked;
        obj.EMAIL_RESPONSABLE = txtResponsable.Text;
        obj.TIPO_SALA = cboTipoSala.SelectedValue;

        // The placeholder "" is stored as -1, meaning no building.
        if (cboEdificio.SelectedValue != String.Empty)
            obj.ID_EDIFICIO = int.Parse(cboEdificio.SelectedValue);
        else
            obj.ID_EDIFICIO = -1;

        // The list is rebuilt from the checked items only. If none are checked, it is empty.
        obj.TIPOS_RECURSO = cblTiposRecurso.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => int.Parse(i.Value)).ToList();

        SetSessionObject("SALA", obj);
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
        Response.Redirect("BuscarSala.aspx?existeFiltro=true");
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
        RALVAVEX.GRSalas.BC.SALA obj = (RALVAVEX.GRSalas.BC.SALA)GetSessionObject("SALA");
        // Form values are copied first, so after a failed save the session object keeps what was
        // typed.
        ActualizaObjDatos(obj);

        try
        {
            obj.Guardar();
            // Redirect with true ends the request by throwing ThreadAbortException, which the
            // BusinessException handler does not catch.
            Response.Redirect("BuscarSala.aspx?existeFiltro=true", true);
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
            RALVAVEX.GRSalas.BC.SALA obj = (RALVAVEX.GRSalas.BC.SALA)GetSessionObject("SALA");
            ActualizaObjDatos(obj);

            // An unsaved sala has nothing to delete.
            if (txtCodigo.Text == string.Empty)
            {
                MostrarAviso(this.rmGlobal("EliminarRegistroCreado"));
                ToolbarEdicion.Eliminar = false;
            }
            else
            {
                // When relations exist, nothing is deleted on this request. The browser asks again
                // and, if the user accepts, calls EliminarRegistro on its side.
                if (obj.ExisteRelaciones())
                {
                    StringBuilder sbFunction = new StringBuilder();
                    sbFunction.Append("\n<script language='javascript'>\n");
                    sbFunction.Append("function setMensajeEliminar() {");
                    sbFunction.Append("  if(confirm('" + rmGlobal("ExistenRelacionesDeseaEliminarSala") + "')){ EliminarRegistro();}else{return false;}");
                    sbFunction.Append("}");
                    // setTimeout defers the confirm until the current script has finished instead
                    // of running it inline.
                    sbFunction.Append("window.setTimeout('setMensajeEliminar()', 1);\n");
                    sbFunction.Append("</script>\n");
                    // The key includes ClientID, so the script is registered once per page.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), this.ClientID + "_setMensajeEliminar", sbFunction.ToString(), false);
                }
                else
                {
                    obj.Borrar();
                    Response.Redirect("BuscarSala.aspx?existeFiltro=true", true);
                }
            }
        }
        catch (BusinessException ex)
        {
            MostrarMensajeError("<UL>" + ex.Message + "</UL>");
        }
    }

    private void EliminarRegistro()
    {
        try
        {
            RALVAVEX.GRSalas.BC.SALA obj = (RALVAVEX.GRSalas.BC.SALA)GetSessionObject("SALA");

            // This uses the session object as last stored, without reading the form and without
            // ExisteRelaciones.
            obj.Borrar();
            Response.Redirect("BuscarSala.aspx?existeFiltro=true", true);
        }
        catch (BusinessException ex)
        {
            MostrarMensajeError("<UL>" + ex.Message + "</UL>");
        }
    }

    #endregion
}
