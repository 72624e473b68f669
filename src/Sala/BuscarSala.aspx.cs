/*
 * Code-behind for a room search page that filters rooms by name, country, building, room type,
 * resource type, video or audiovisual equipment and a withdrawn flag, and shows the results in a
 * sortable, paged grid. Each search or sort queries SALA.Listar, binds the result and caches it in
 * session under "ListadoSala", which paging and the Excel export then reuse. Session keys
 * IsAscending, OrdenadoPorAnterior and OrdenadoPorAnteriorLista carry the sort state between
 * postbacks. Before leaving for Sala.aspx the filter is saved as a FiltroSala in FiltroAnterior,
 * and a later load with existeFiltro restores it once. The TipoBusqueda parameter switches the
 * page into a popup mode that reports a selection to the parent window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using RALVAVEX.GRSalas.BC;
using System.Text;
using System.Linq.Dynamic;
using System.IO;

public partial class BuscarSala : PageBase, System.Web.SessionState.IRequiresSessionState
{
    #region EventosPagina

    /// <summary>
    /// Runs before the master page is fixed, which is the last point at which MasterPageFile can
    /// still be assigned.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        //Eliminamos los adaptadores para evitar incompatibilidades con el Framework4.0, que muestran 
        //la página sin aplicar CSS en algunos exploradores
        if (Request.UserAgent?.IndexOf("AppleWebKit") > 0 || Request.UserAgent?.IndexOf("Unknown") > 0 || Request.UserAgent?.IndexOf("Chrome") > 0)
        {
            // Triggered when the user agent contains one of the three markers at any position
            // after the first character, so a match at position zero would not trigger it.
            Request.Browser.Adapters.Clear();
        }

        //Carga de la masterpage
        //Si existe, indicamos que administración se ejecutara como ventana pop-up y no con MasterPageEmpty
        //si no existe, administración se ejecutará con MasterPage
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                // In "lista" mode the page is shown in a popup, so the empty master is used; any
                // other TipoBusqueda value, or none at all, gets the full master.
                Page.MasterPageFile = "~/MasterPageEmpty.master";
            }
            else
            {
                Page.MasterPageFile = "~/MasterPage.master";
            }
        }
        else
        {
            Page.MasterPageFile = "~/MasterPage.master";
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session.IsNewSession)
        {
            // Redirect(string) ends the response, so the rest of the load does not run for a new
            // session.
            Response.Redirect("SessionTimeOut.aspx");
        }

        // Each of these calls runs on every load, postbacks included, before any Ajax event is
        // dispatched.
        CompruebaUsuario();
        EstablecerApariencia();

        //Este código es necesario para el filtrado de Ajax
        ExecuteEvent(Request["__EVENTTARGET_FNC"], Request["__EVENTARGUMENT_FNC"]);

        // On first load the defaults are set, an initial search ordered by Descripcion runs, and
        // then a saved filter may override it.
        if (!Page.IsPostBack)
        {
            if (Request.Params["TipoBusqueda"] != null)
            {
                if (Request.Params["TipoBusqueda"].ToString() == "lista")
                {
                    // Lista mode keeps its own previous sort column so it does not interfere with
                    // the one used by the full page.
                    this.SetSessionObject("OrdenadoPorAnteriorLista", "descripcion");
                }
            }
            // The dropdowns must be filled before BuscarDatos reads their selected values.
            InicializarCampos();
            BuscarDatos("Descripcion");
            // existeFiltro=false discards any saved filter; any other value restores it, which
            // re-runs the search with the saved criteria, order and page.
            if (Request.Params["existeFiltro"] != null)
            {
                if (Request.Params["existeFiltro"].ToString() == "false")
                {
                    this.SetSessionObject("FiltroAnterior", null);
                }
                else
                {
                    EstablecerFiltro();
                }
            }
        }
    }

    /// <summary>
    /// Función que inicializa los dropdown con los valores correspondientes.
    /// </summary>
    private void InicializarCampos()
    {
        try
        {
            // The session language code is turned into a numeric id that is passed to the resource
            // type list; it stays 0 if no id is obtained.
            string idioma = this.GetSessionObject("IDIOMA").ToString();
            int idiomapordefecto = 0;

            IDIOMA idi = new IDIOMA(idioma);
            if (idi != null)
            {
                idiomapordefecto = idi.ID_IDIOMA;
            }

            //Tipo Recurso
            cboTipoRecurso.DataSource = TIPO_RECURSO.Listar_LeftJoin(idiomapordefecto);
            cboTipoRecurso.DataValueField = "Codigo";
            cboTipoRecurso.DataTextField = "Descripcion";
            cboTipoRecurso.DataBind();
            // The inserted "all" item has an empty value, which BuscarDatos and GuardarFiltro read
            // as no filter.
            cboTipoRecurso.Items.Insert(0, new ListItem(Resources.Resource.Todos.ToString(), ""));

            // The country list comes from session as an array of WsPais rather than from the
            // database.
            WSRalvavexBuscador.WsPais[] paises = (WSRalvavexBuscador.WsPais[])this.GetSessionObject("PAISES_SESION");
            if (paises != null)
            {
                cboPais.Items.Clear();
                cboPais.DataSource = paises;
                cboPais.DataValueField = "ID_PAIS";
                cboPais.DataTextField = "DESC_PAIS";
                cboPais.DataBind();
                cboPais.Items.Insert(0, new ListItem(Resources.Resource.Todos, ""));
            }
            else
            {
                cboPais.Items.Clear();
                // With no country list in session the only item carries "-1", so RellenaEdificios
                // and BuscarDatos both receive -1 instead of treating it as no filter.
                cboPais.Items.Insert(0, new ListItem(Resources.Resource.Todos, "-1"));
            }
            // The building list depends on the selected country, so it is refreshed right after
            // the countries are bound.
            RellenaEdificios(cboPais.SelectedValue);

            // The sort state is reset so the first header click sorts ascending.
            SetSessionObject("IsAscending", " asc");
            SetSessionObject("OrdenadoPorAnterior", "");
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Fills the building dropdown for the given country id; an empty id leaves only the "all"
    /// item, and a non-numeric id makes int.Parse throw.
    /// </summary>
    private void RellenaEdificios(string idPais)
    {
        try
        {
            if (idPais != string.Empty)
            {
                //Edificio
                cboEdificio.Items.Clear();
                cboEdificio.DataSource = EDIFICIO.ListarEdificios(string.Empty, false, int.Parse(idPais), null);
                cboEdificio.DataValueField = "ID_EDIFICIO";
                cboEdificio.DataTextField = "DESC_EDIFICIO";
                cboEdificio.DataBind();
                cboEdificio.Items.Insert(0, new ListItem(Resources.Resource.Todos, ""));
            }
            else
            {
                //Edificio
                cboEdificio.Items.Clear();
                cboEdificio.Items.Insert(0, new ListItem(Resources.Resource.Todos, ""));
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    protected void cboPais_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Rebuilding the buildings also clears the previous building choice, since the item list
        // is replaced.
        RellenaEdificios(cboPais.SelectedValue);
    }

    private void EstablecerApariencia()
    {
        Page.Title = rmGlobal("BusquedaSalas");
        this.ToolbarBusqueda.Titulo = rmGlobal("BusquedaSalas");
    }
    //Este código es necesario para el filtrado de Ajax
    public void ExecuteEvent(string eventTarget, string eventArg)
    {
        // A request without the field gives null, which passes this check but matches no case, so
        // nothing happens.
        if (eventTarget != String.Empty)
        {
            switch (eventTarget)
            {
                // The argument is the index of a row in the grid as it is currently bound.
                case "filaSeleccionada":
                    string idFila = eventArg;
                    SeleccionRegistro(idFila);
                    break;
            }
        }
    }

    //Seleccion de la fila
    private void SeleccionRegistro(string idFila)
    {
        //recogemos el id identificador de la fila seleccionada, del campo txtCodigo
        string id = ((TextBox)this.grdBuscar.Rows[int.Parse(idFila)].FindControl("txtCodigo")).Text;
        // The row index selects a grid row and its hidden txtCodigo box supplies the record id.
        try
        {
            // se ha cargado en formato lista
            if (Request.Params["TipoBusqueda"] != null)
            {
                if (Request.Params["TipoBusqueda"].ToString() == "lista")
                {
                    // Only the "ActualizaUsuario" function writes a call into the parent window;
                    // any other value still closes the parent's modal.
                    if (Request.Params["Fnc_Actualiza_Busqueda"] != null)
                    {
                        //Registramos el script para actualizar la lista de datos
                        StringBuilder strScript = new StringBuilder();
                        StringWriter swScript = new StringWriter(strScript);

                        swScript.WriteLine("<script>");
                        string funcion = Request.Params["Fnc_Actualiza_Busqueda"].ToString();
                        switch (funcion)
                        {
                            case ("ActualizaUsuario"):
                                // The id is written as a JavaScript literal built by
                                // ArgumentoScript, so it cannot end the script string.
                                swScript.WriteLine("window.parent.ActualizaBusquedaAbogado(" + ArgumentoScript(id) + ",'ActualizaAbogado');");
                                break;
                        }
                        swScript.WriteLine("window.parent.$.modal.close();");
                        swScript.WriteLine("</script>");

                        if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptActualizaTareasBusq"))
                        {
                            // Registered through ScriptManager so the script also runs after a
                            // partial Ajax postback.
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), this.ClientID + "ScriptActualizaTareasBusq", swScript.ToString(), false);
                        }
                    }
                }
                else
                {
                    // Outside "lista" mode the click opens the edit page for the selected id.
                    AbrirEdicion(id);
                }
            }
            else
            {
                AbrirEdicion(id);
            }
        }
        catch (Exception e)
        {
            throw new Exception(e.Message);
        }
    }

    //Devuelve el identificador como literal de JavaScript: numérico si lo es, o cadena codificada en otro caso
    private static string ArgumentoScript(string id)
    {
        long idNumerico;
        // For example "42" becomes 42, while "A'1" becomes 'A\'1' after encoding.
        if (long.TryParse(id, out idNumerico))
        {
            return idNumerico.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        return "'" + HttpUtility.JavaScriptStringEncode(id) + "'";
    }

    /// <summary>
    /// Saves the current filter, puts the selected id in session under "ID" and moves to Sala.aspx
    /// with existeFiltro=true.
    /// </summary>
    private void AbrirEdicion(string id)
    {
        try
        {
            //Guarda los valores de los campos del filtro anterior si los hay en la variable de sesion
            //Se recuperan al cargar de nuevo
            GuardarFiltro();

            SetSessionObject("ID", id);
            // The false argument lets the current request finish instead of being ended by the
            // redirect.
            Response.Redirect("Sala.aspx?existeFiltro=true", false);
        }
        catch (Exception e)
        {
            throw new Exception(e.Message);
        }
    }
    #endregion

    #region Métodos

    /// <summary>
    /// The OrdenadoPor argument is passed straight to SALA.Listar as the order expression, for
    /// example "Descripcion".
    /// </summary>
    private void BuscarDatos(string OrdenadoPor)
    {
        try
        {
            //Pais
            int? cboPaisId = null;
            if (cboPais.SelectedValue != string.Empty)
            {
                // A non-numeric selected value would make int.Parse throw; the dropdown values
                // come from country ids or the "all" item.
                cboPaisId = int.Parse(cboPais.SelectedValue);
            }
            //Edificio
            int? cboEdificioId = null;
            if (cboEdificio.SelectedValue != string.Empty)
            {
                cboEdificioId = int.Parse(cboEdificio.SelectedValue);
            }
            //Tipo Sala
            char? cboTipoSalaId = null;
            if (cboTipoSala.SelectedValue != string.Empty)
            {
                // Room type codes are single characters; char.Parse throws for a value longer than
                // one character.
                cboTipoSalaId = char.Parse(cboTipoSala.SelectedValue);
            }
            //Tipo Recurso
            int? cboTipoRecursoId = null;
            if (cboTipoRecurso.SelectedValue != string.Empty)
            {
                cboTipoRecursoId = int.Parse(cboTipoRecurso.SelectedValue);
            }
            //Video Audiovisual
            bool? Video = null;
            bool? Audio = null;
            // An empty choice leaves both flags null; "v" in any case sets Video, and any other
            // value sets Audio, so the two are never both true.
            if (cboVideoAudio.SelectedValue != string.Empty)
            {
                if (cboVideoAudio.SelectedValue.ToLower() == "v")
                {
                    Video = true;
                }
                else
                {
                    Audio = true;
                }
            }

          
            //Para la ordenación de las columnas
            this.SetSessionObject("IsAscending", " asc");
            // Every new search resets the sort state, so callers that need to keep a sort order
            // must restore it afterwards, as EstablecerFiltro does.
            this.SetSessionObject("OrdenadoPorAnterior", "");

            var listado = SALA.Listar(txtSala.Text, cboPaisId, cboEdificioId, cboTipoSalaId, cboTipoRecursoId, chkBaja.Checked, Video, Audio, OrdenadoPor);
            grdBuscar.DataSource = listado;
            // The result is cached so paging and Excel export can rebind it without running the
            // query again.
            this.Session["ListadoSala"] = listado;
            //PageIndex = 0 nos aseguramos que siempre mostramos la primera página de resultados
            if (grdBuscar.PageCount > 0)
            {
                grdBuscar.PageIndex = 0;
            }
            grdBuscar.DataBind();

            //Visualizar Número Total de Registros Encontrados
            lblNumRegistros.Text = string.Empty;
            // For example, with 15 rooms found the label shows the result text followed by the
            // bracket "[15  " and the word for records.
            if (listado.Count() > 0)
                lblNumRegistros.Text = Resources.Resource.ResultadoBusqueda + " [" + listado.Count().ToString() + "  " + Resources.Resource.Registros + "]";
        }
        catch (Exception e)
        {
            throw new Exception(e.Message);
        }
    }

    #endregion

    #region Eventos

    /// <summary>
    /// In popup mode, with any TipoBusqueda value, only the parent's modal is closed; otherwise the
    /// cached listing is dropped and the user goes to Default.aspx.
    /// </summary>
    protected void Salir_Click(object sender, EventArgs e)
    {
        // se ha cargado en formato lista
        if (Request.Params["TipoBusqueda"] != null)
        {
            //Registramos el script para actualizar la lista de datos
            StringBuilder strScript = new StringBuilder();
            StringWriter swScript = new StringWriter(strScript);

            swScript.WriteLine("<script>");
            swScript.WriteLine("window.parent.$.modal.close();");
            swScript.WriteLine("</script>");

            if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptActualizaTareas"))
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), this.ClientID + "ScriptActualizaTareas", strScript.ToString(), false);
            }
        }
        else
        {
            this.Session.Remove("ListadoSala");
            Response.Redirect("Default.aspx");
        }
    }

    /// <summary>
    /// A fresh search always starts ordered by Descripcion and on the first page.
    /// </summary>
    protected void Buscar_Click(object sender, EventArgs e)
    {
        BuscarDatos("Descripcion");
    }

    protected void Nuevo_Click(object sender, EventArgs e)
    {
        // The filter is saved before leaving so it can be restored when Sala.aspx sends the user
        // back with existeFiltro.
        GuardarFiltro();
        Response.Redirect("Sala.aspx?existeFiltro=true");
    }
    protected void Excel_Click(object sender, EventArgs e)
    {
        // se recoge la info a renderear
        if (this.GetSessionObject("ListadoSala") == null)
        {
            // Without a listing cached by a previous search there is nothing to export.
            MostrarMensajeError("No se ha encontrado la fuente de datos para exportar a Excel");
            return;
        }

        // The cached listing is copied to the session key "__dataToExportToExcel__" so it can be
        // picked up by the ExcelReport page opened in the new window.
        this.Session.Add("__dataToExportToExcel__", this.GetSessionObject("ListadoSala"));
        //Abrimos una ventana modal para la exportación a excel
        StringBuilder strScript = new StringBuilder();
        StringWriter swScript = new StringWriter(strScript);

        swScript.WriteLine("<script>");
        // Centres a 900 by 650 window; for example, with an available height of 1050 the top
        // offset is 200.
        swScript.WriteLine("var Top = (screen.availHeight - 650) / 2;");
        swScript.WriteLine("var Left = (screen.availWidth - 900) / 2;");
        swScript.WriteLine("FrmBusquedaCtrlPadre = window.open('Includes/ExcelReport.aspx', 'FrmExcelReport', 'titlebar=yes,status=yes, resizable=yes, menubar=yes, height=650px,width=900px,top=' + Top + ',left=' + Left);");
        swScript.WriteLine("</script>");

        if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptExcel"))
        {
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ScriptExcel", strScript.ToString(), false);
        }
    }

    /// <summary>
    /// Takes a snapshot of the filter fields, the current sort column and direction, and the grid
    /// page into a FiltroSala stored in FiltroAnterior.
    /// </summary>
    private void GuardarFiltro()
    {
        try
        {
            FiltroSala filtro = new FiltroSala();

            filtro.NOMBRE_SALA = txtSala.Text;
            //Pais
            if (cboPais.SelectedValue != string.Empty)
            {
                filtro.ID_PAIS = int.Parse(cboPais.SelectedValue);
            }
            else
            {
                filtro.ID_PAIS = null;
            }
            //Edificio
            if (cboEdificio.SelectedValue != string.Empty)
            {
                filtro.ID_EDIFICIO = int.Parse(cboEdificio.SelectedValue);
            }
            else
            {
                filtro.ID_EDIFICIO = null;
            }
            //Tipo Recurso
            if (cboTipoRecurso.SelectedValue != string.Empty)
            {
                filtro.ID_TIPO_RECURSO = int.Parse(cboTipoRecurso.SelectedValue);
            }
            else
            {
                filtro.ID_TIPO_RECURSO = null;
            }
            // Room type and video or audio are stored as raw selected values, so an empty string
            // here means no filter.
            filtro.ID_TIPO_SALA = cboTipoSala.SelectedValue;
            filtro.ID_VIDEO_AUDIOVISUAL = cboVideoAudio.SelectedValue;
            filtro.BAJA = chkBaja.Checked;

            if (this.GetSessionObject("OrdenadoPorAnterior") != null)
                filtro.OrderColumn = this.GetSessionObject("OrdenadoPorAnterior").ToString();
            else
                filtro.OrderColumn = "";

            if (this.GetSessionObject("IsAscending") != null)
            {
                // Any stored direction other than exactly " asc" is saved as " desc".
                if (this.GetSessionObject("IsAscending").ToString() == " asc")
                    filtro.OrderDirection = " asc";
                else
                    filtro.OrderDirection = " desc";
            }
            else
            {
                filtro.OrderDirection = " asc";
            }

            // The current page is kept so the user returns to the same page of results.
            filtro.PageIndex = grdBuscar.PageIndex;
            this.SetSessionObject("FiltroAnterior", filtro);
        }
        catch (Exception e)
        {
            throw new Exception(e.Message);
        }
    }

    /// <summary>
    /// Restores the filter saved by GuardarFiltro, re-runs the search with the saved order and puts
    /// the grid back on the saved page.
    /// </summary>
    private void EstablecerFiltro()
    {
        try
        {
            if (this.GetSessionObject("FiltroAnterior") != null)
            {
                FiltroSala filtro = (FiltroSala)this.GetSessionObject("FiltroAnterior");
                txtSala.Text = filtro.NOMBRE_SALA.ToString();

                //Pais
                if (filtro.ID_PAIS.HasValue)
                {
                    cboPais.SelectedValue = filtro.ID_PAIS.Value.ToString();
                }
                else
                {
                    cboPais.SelectedValue = "";
                }
                // The buildings must be reloaded for the restored country before the saved
                // building can be selected among them.
                RellenaEdificios(cboPais.SelectedValue);
                //Edificio
                if (filtro.ID_EDIFICIO.HasValue)
                {
                    cboEdificio.SelectedValue = filtro.ID_EDIFICIO.Value.ToString();
                }
                else
                {
                    cboEdificio.SelectedValue = "";
                }
                //Tipo Recurso
                if (filtro.ID_TIPO_RECURSO.HasValue)
                {
                    cboTipoRecurso.SelectedValue = filtro.ID_TIPO_RECURSO.Value.ToString();
                }
                else
                {
                    cboTipoRecurso.SelectedValue = "";
                }
                cboTipoSala.SelectedValue = filtro.ID_TIPO_SALA;
                cboVideoAudio.SelectedValue = filtro.ID_VIDEO_AUDIOVISUAL;
                chkBaja.Checked = filtro.BAJA;
                
                // With no saved column the order falls back to Descripcion, and with no saved
                // direction it falls back to ascending.
                string OrdenadoPor = "Descripcion";
                if (filtro.OrderColumn != string.Empty)
                    OrdenadoPor = filtro.OrderColumn;

                string OrdenadoPorSentido = " asc";
                if (filtro.OrderDirection != string.Empty)
                    OrdenadoPorSentido = filtro.OrderDirection;
                // For example, column "Capacidad" and direction " desc" give the expression
                // "Capacidad  desc".
                OrdenadoPor = OrdenadoPor + " " + OrdenadoPorSentido;

                BuscarDatos(OrdenadoPor);
                // These are set after BuscarDatos because BuscarDatos resets the sort state; in
                // the reverse order the restored sort would be lost.
                this.SetSessionObject("IsAscending", OrdenadoPorSentido);
                this.SetSessionObject("OrdenadoPorAnterior", filtro.OrderColumn);
                // BuscarDatos has just put the grid on page 0, so the saved page is applied and
                // bound again against the same data source.
                grdBuscar.PageIndex = filtro.PageIndex;
                grdBuscar.DataBind();
                // The saved filter is cleared so it is restored only once.
                this.SetSessionObject("FiltroAnterior", null);
            }
        }
        catch (Exception e)
        {
            throw new Exception(e.Message);
        }
    }

    #endregion

    #region OrdenarColumnas

    /// <summary>
    /// Handles a click on a sortable header link whose CommandName is the field to sort by,
    /// toggling the direction for the same column and starting ascending for a new one.
    /// </summary>
    public void OrdenarPor(object sender, EventArgs e)
    {
        //Ordenar por
        string IsAscending = " asc";
        string OrdenadoPorAnterior = "";
        if (this.GetSessionObject("IsAscending") != null)
            IsAscending = this.GetSessionObject("IsAscending").ToString();

        // tenemos que mirar si estamos cargardo un portal o la pantalla de busqueda de formA
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                // In "lista" mode the previous column is read from its own session key.
                OrdenadoPorAnterior = this.GetSessionObject("OrdenadoPorAnteriorLista").ToString();
            }
            else
            {
                OrdenadoPorAnterior = this.GetSessionObject("OrdenadoPorAnterior").ToString();
            }
        }
        else if (this.GetSessionObject("OrdenadoPorAnterior") != null)
            OrdenadoPorAnterior = this.GetSessionObject("OrdenadoPorAnterior").ToString();


        LinkButton o = (LinkButton)sender;
        string camporecibido = o.CommandName.ToString();
        // Direction toggles: a stored " desc" becomes " asc" and anything else becomes " desc".
        if (IsAscending.StartsWith(" desc"))
        {
            this.SetSessionObject("IsAscending", " asc");
            IsAscending = " asc";
        }
        else
        {
            this.SetSessionObject("IsAscending", " desc");
            IsAscending = " desc";
        }
        // A different column overrides the toggle; for example, previous "Descripcion asc" and a
        // click on "Descripcion" gives " desc", while a click on another column gives " asc".
        if (camporecibido.ToLower() != OrdenadoPorAnterior.ToLower())
        {
            this.SetSessionObject("IsAscending", " asc");
            IsAscending = " asc";
        }
        // For example CommandName "Descripcion" with " desc" gives "Descripcion desc".
        string OrdenadoPor = o.CommandName.ToString() + IsAscending;
        //Pais
        int? cboPaisId = null;
        if (cboPais.SelectedValue != string.Empty)
        {
            cboPaisId = int.Parse(cboPais.SelectedValue);
        }
        //Edificio
        int? cboEdificioId = null;
        if (cboEdificio.SelectedValue != string.Empty)
        {
            cboEdificioId = int.Parse(cboEdificio.SelectedValue);
        }
        //Tipo Sala
        char? cboTipoSalaId = null;
        if (cboTipoSala.SelectedValue != string.Empty)
        {
            cboTipoSalaId = char.Parse(cboTipoSala.SelectedValue);
        }
        //Tipo Recurso
        int? cboTipoRecursoId = null;
        if (cboTipoRecurso.SelectedValue != string.Empty)
        {
            cboTipoRecursoId = int.Parse(cboTipoRecurso.SelectedValue);
        }

        // tenemos que mirar si estamos cargardo un portal o la pantalla de busqueda de forma
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                // The clicked column is remembered in the key that matches the current mode so the
                // next click can compare against it.
                this.SetSessionObject("OrdenadoPorAnteriorLista", camporecibido);
            }
            else
            {
                this.SetSessionObject("OrdenadoPorAnterior", camporecibido);
            }
        }
        else
        {
            this.SetSessionObject("OrdenadoPorAnterior", camporecibido);
        }
        //Video Audiovisual
        bool? Video = null;
        bool? Audio = null;
        if (cboVideoAudio.SelectedValue != string.Empty)
        {
            if (cboVideoAudio.SelectedValue.ToLower() == "v")
            {
                Video = true;
            }
            else
            {
                Audio = true;
            }
        }

        // The same filter reading as BuscarDatos is repeated here, but the sort state is kept and
        // the grid page index is not reset.
        var listado = SALA.Listar(txtSala.Text, cboPaisId, cboEdificioId, cboTipoSalaId, cboTipoRecursoId, chkBaja.Checked, Video, Audio, OrdenadoPor);

            grdBuscar.DataSource = listado;
            // The sorted listing replaces the cached one, so later paging keeps this order.
            this.Session["ListadoSala"] = listado;
            grdBuscar.DataBind();
    }

    #endregion

    #region TratamientoGrid

    /// <summary>
    /// Marks the sorted column in the header and, for data rows, adds hover and click behaviour and
    /// turns country ids and room type codes into display text.
    /// </summary>
    protected void grdBuscar_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        //Nos aseguramos de que es un registro, el resto 
        //de filas que la componen tienen valores nulos
        try
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    //Recorremos las columnas del Grid para modificar el estilo
                    //del encabezado de la columna por la que se ha ordenado
                    if (this.GetSessionObject("OrdenadoPorAnterior") != null && this.GetSessionObject("OrdenadoPorAnterior").ToString() != string.Empty)
                    {
                        string nombrecol;
                        for (int i = 0; i <= e.Row.Cells.Count - 1; i++)
                        {
                            // Each header cell's second control is taken to be the sort link; a
                            // different control in that position makes the cast throw.
                            nombrecol = ((LinkButton)e.Row.Cells[i].Controls[1]).CommandName; // guardamos el nombre de la name
                            // ponemos la flechita de ordenación
                            if (nombrecol.Contains(this.GetSessionObject("OrdenadoPorAnterior").ToString()))
                            {
                                // The stored direction is trimmed and lowered, so " asc" becomes
                                // "asc" and sets the "asc" class; any other value sets "desc".
                                if (this.GetSessionObject("IsAscending").ToString().Trim().ToLower() == "asc")
                                {
                                    e.Row.Cells[i].CssClass = "asc";
                                }
                                else
                                {
                                    e.Row.Cells[i].CssClass = "desc";
                                }
                            }
                        }
                    }
                    break;
                case DataControlRowType.DataRow:
                    //Editar lo que hay en cada los registros del grid
                    {
                        e.Row.Style.Add("cursor", "hand");
                        e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='#DBDDDE'");
                        e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=''");
                        // Clicking a row passes its RowIndex to the client-side FilaSeleccionada
                        // function; SeleccionRegistro treats its argument as this same row index.
                        e.Row.Attributes.Add("onclick", "FilaSeleccionada(" + e.Row.RowIndex.ToString() + ");");

                        //Pais
                        string idPais = ((TextBox)e.Row.FindControl("txtIdPais")).Text;
                        if (idPais != string.Empty)
                        {
                            WSRalvavexBuscador.WsPais[] paises = (WSRalvavexBuscador.WsPais[])this.GetSessionObject("PAISES_SESION");
                            // If the country list is missing from session or has no matching id,
                            // the name is null and only the bracketed id is shown, for example
                            // "[34]  ".
                            string pais = paises?.Where(r => r.ID_PAIS == int.Parse(idPais)).FirstOrDefault()?.DESC_PAIS;
                            ((TextBox)e.Row.FindControl("txtDescPais")).Text = "[" + idPais + "]  " + pais;
                        }
                        //Tipo Sala
                        string tipoSala = ((TextBox)e.Row.FindControl("txtTipoSala")).Text;
                        // Only the codes N, F and E are translated; any other code is shown as
                        // stored.
                        switch (tipoSala)
                        {
                            case "N":
                                ((TextBox)e.Row.FindControl("txtTipoSala")).Text = Resources.Resource.Normal;
                                break;
                            case "F":
                                ((TextBox)e.Row.FindControl("txtTipoSala")).Text = Resources.Resource.Formacion;
                                break;
                            case "E":
                                ((TextBox)e.Row.FindControl("txtTipoSala")).Text = Resources.Resource.Especial;
                                break;
                        }
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

  

    /// <summary>
    /// Pages over the cached listing instead of querying again, so the filter and the sort order of
    /// the last search are kept.
    /// </summary>
    protected void grdBuscar_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        grdBuscar.PageIndex = e.NewPageIndex;

        // Any row being edited is cancelled before the page changes.
        if (grdBuscar.EditIndex != -1)
            grdBuscar.EditIndex = -1;

        grdBuscar.DataSource = this.Session["ListadoSala"];
        grdBuscar.DataBind();
    }
    #endregion


}
