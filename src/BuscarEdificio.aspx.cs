/*
 * Implements a building search page that filters by name, inactive flag, country and time zone,
 * and shows the results in a sortable, paged grid. PreInit picks the master page: a bare one when
 * TipoBusqueda is "lista", because the page then runs inside a parent window's modal. Page_Load
 * checks the session and user, then routes the custom hidden-field postback through ExecuteEvent.
 * On first load it fills the dropdowns, searches, and may restore a saved filter. The methods
 * share state through session keys: IsAscending and OrdenadoPorAnterior(Lista) hold the sort,
 * ListadoEdificio caches the last result for paging and Excel export, and FiltroAnterior carries
 * the filter to the edit page and back.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Dynamic;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using RALVAVEX.GRSalas.BC;

public partial class BuscarEdificio : PageBase, System.Web.SessionState.IRequiresSessionState 
{
    protected Includes_Toolbar ToolbarBusqueda;
    protected TextBox txtNombre;
    protected CheckBox chkBaja;
    protected DropDownList cboPais;
    protected DropDownList cboZonaHoraria;
    protected Label lblNumRegistros;
    protected GridView grdBuscar;

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // When the user agent contains one of these markers after its first character, the browser
        // control adapters are removed, so the controls render without them.
        if (Request.UserAgent?.IndexOf("AppleWebKit") > 0 || Request.UserAgent?.IndexOf("Unknown") > 0 || Request.UserAgent?.IndexOf("Chrome") > 0) Request.Browser.Adapters.Clear();
        // The master page can only be changed during PreInit, so the choice between the empty
        // master for "lista" mode and the normal master must be made here.
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
                Page.MasterPageFile = "~/MasterPageEmpty.master";
            else
                Page.MasterPageFile = "~/MasterPage.master";
        }
        else
        {
            Page.MasterPageFile = "~/MasterPage.master";
        }          
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        /*Comprobamos que no hemos perdido la Session*/
        if (Session.IsNewSession)
        {
            // Redirect with its default endResponse ends the request, so nothing below runs for an
            // expired session.
            Response.Redirect("SessionTimeOut.aspx");
        }

        // ************ Comprobacion de la sesion ************
        base.CompruebaUsuario();  

        // Runs on every request, before the first-load block, so a row click posted through
        // __EVENTTARGET_FNC is handled even on postbacks.
        EstablecerApariencia();
        
        //EVENTOS EN FORMULARIO
        ExecuteEvent(Request["__EVENTTARGET_FNC"], Request["__EVENTARGUMENT_FNC"]);

        if (!Page.IsPostBack)
        {
            if (Request.Params["TipoBusqueda"] != null)
            {
                if (Request.Params["TipoBusqueda"].ToString() == "lista")
                {
                    // In list mode the list sort column starts as "descripcion". OrdenarPor
                    // compares columns in lower case, so a first click on the Descripcion header
                    // toggles the sort to " desc" instead of resetting it to " asc".
                    base.SetSessionObject("OrdenadoPorAnteriorLista", "descripcion");                   
                }
            }

            // Must run before BuscarDatos, which reads the dropdowns' selected values. With the
            // empty first item selected, both country and time zone pass as null.
            InicializarCampos();            

            BuscarDatos("Descripcion");

            ///************** Funcionalidad de Guardar Filtro ******************//
            if (Request.Params["existeFiltro"] != null)
            {
                if (Request.Params["existeFiltro"].ToString() == "false")
                {
                    // existeFiltro=false discards any saved filter. Any other value restores it
                    // through EstablecerFiltro, which runs a second search over the one just made.
                    SetSessionObject("FiltroAnterior", null);
                }
                else
                {
                    EstablecerFiltro();
                }
            }
        }
    }
    private void InicializarCampos(){
        try
        {
            #region "Carga desplegable de Zona Horaria"
            cboZonaHoraria.DataSource =  RALVAVEX.GRSalas.BC.TIME_ZONE.Listar();
            cboZonaHoraria.DataValueField = "Codigo";
            cboZonaHoraria.DataTextField = "Descripcion";
            cboZonaHoraria.DataBind();
            // The empty-valued first item means "all"; BuscarDatos and GuardarFiltro turn an empty
            // value into a null id.
            cboZonaHoraria.Items.Insert(0, new ListItem(Resources.Resource.Todas.ToString(), ""));
            #endregion

            #region "Carga desplegable de Pais"
            // The country list comes from the session array under PAISES_SESION. The grid's row
            // binding reads the same array to show country names.
            RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPais[] pais = (RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPais[])this.GetSessionObject("PAISES_SESION");

            if (pais != null)
            {
                cboPais.Items.Clear();
                // Countries with a blank description are left out of the dropdown.
                cboPais.DataSource = pais.Where(R => R.DESC_PAIS.Trim() != "");
                cboPais.DataValueField = "ID_PAIS";
                cboPais.DataTextField = "DESC_PAIS";
                cboPais.DataBind();
                cboPais.Items.Insert(0, new ListItem(Resources.Resource.Todos, ""));
            }
            else
            {
                cboPais.Items.Clear();
                // With no countries in session, the only item has value "-1". That value is not
                // empty, so BuscarDatos parses it and searches with country id -1.
                cboPais.Items.Insert(0, new ListItem(Resources.Resource.Todos, "-1"));
            }
            #endregion

            //Se establece en sesión que el ordenado es ascendente por el nombre.
            base.SetSessionObject("IsAscending", " asc");
            // Resets the sort state, so the grid header shows no sorted column until a header is
            // clicked.
            base.SetSessionObject("OrdenadoPorAnterior", "");

        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    private void EstablecerApariencia()
    {        
        Page.Title = base.rmGlobal("BusquedaEdificios");
        
        ToolbarBusqueda.Titulo = base.rmGlobal("BusquedaEdificios");

    }
    //*******************************EVENTOS **********************************/

    public void ExecuteEvent(string eventTarget, string eventArg)
    {        
        // Any target other than "filaSeleccionada", including a missing field, does nothing.
        switch (eventTarget)
        {
            case "":
                break;
            case "filaSeleccionada":
                SeleccionRegistro(eventArg);
                break;
        }
    }

    private void SeleccionRegistro(String idFila)
    {
        String idCodigo;
        // idFila is the RowIndex written into each row's onclick by grdBuscar_RowDataBound. It
        // indexes the rows of the current page, and the record code is read from that row's
        // txtCodigo textbox.
        idCodigo = ((TextBox)grdBuscar.Rows[Int32.Parse(idFila)].FindControl("txtCodigo")).Text;
        
        try
        {
            if (Request.Params["TipoBusqueda"] != null)
            {
                if (Request.Params["TipoBusqueda"].ToString() == "lista")
                {
                    // In list mode, without Fnc_Actualiza_Busqueda, a row click does nothing.
                    if (Request.Params["Fnc_Actualiza_Busqueda"] != null)
                    {
                        StringBuilder sb = new StringBuilder();
                        StringWriter swA = new StringWriter(sb);
                        swA.WriteLine("<script>");
                        String fnc_actualizar_busqueda = Request.Params["Fnc_Actualiza_Busqueda"].ToString();
                        // Only "ActualizaUsuario" adds a callback to the parent window. Any other
                        // value only closes the modal.
                        switch (fnc_actualizar_busqueda)
                        {
                            case ("ActualizaUsuario"):
                                swA.WriteLine("window.parent.ActualizaBusquedaAbogado(" + LiteralScriptCodigo(idCodigo) + ",'ActualizaAbogado');");
                                break;
                        }
                        swA.WriteLine("window.parent.$.modal.close();");
                        swA.WriteLine("</script>");

                        if (!ClientScript.IsClientScriptBlockRegistered("ScriptActualizaTareasBusq"))
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), ClientID + "ScriptActualizaTareasBusq", sb.ToString(), false);
                    }
                }
                else
                {
                    AbrirEdicion(idCodigo);
                }
            }
            else
            {
                AbrirEdicion(idCodigo);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Builds a JavaScript literal for the code. A signed integer is emitted bare: "42" gives 42
    /// and "+5" gives 5. Anything else is quoted and escaped: " 42" (leading space is not allowed)
    /// gives ' 42', and null gives ''.
    /// </summary>
    private static string LiteralScriptCodigo(string codigo)
    {
        long valor;
        if (long.TryParse(codigo, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out valor))
            return valor.ToString(CultureInfo.InvariantCulture);
        return "'" + HttpUtility.JavaScriptStringEncode(codigo ?? string.Empty) + "'";
    }

    /// <summary>
    /// Saves the current filter first, so Edificio.aspx can send the user back with
    /// existeFiltro=true and get the same search. The session key ID tells the edit page which
    /// record to open.
    /// </summary>
    private void AbrirEdicion(string id)
    {
        try
        {
            ///************** Funcionalidad de Guardar Filtro ******************//
            GuardarFiltro();

            SetSessionObject("ID", id);
            // With endResponse false no ThreadAbortException is thrown, so the catch block below
            // is not triggered by the redirect itself.
            Response.Redirect("Edificio.aspx?existeFiltro=true", false);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// OrdenadoPor is the ordering expression passed to EDIFICIO.Listar. It is "Descripcion" from a
    /// plain search, or column plus direction such as "Nombre  desc" from EstablecerFiltro.
    /// </summary>
    private void BuscarDatos(string OrdenadoPor)
    {
        try
        {
            #region "Parametros"
            Nullable<int> idPais;
            idPais = null;
            if (cboPais.SelectedValue != string.Empty) idPais = int.Parse(cboPais.SelectedValue);
            
            Nullable<int> idZonaHoraria;
            idZonaHoraria = null;
            if (cboZonaHoraria.SelectedValue != string.Empty) idZonaHoraria = int.Parse(cboZonaHoraria.SelectedValue);
            #endregion

            //Se establece en sesión que el ordenado es ascendente por el nombre.
            SetSessionObject("IsAscending", " asc");
            // Every search resets the stored sort to none and ascending, even when OrdenadoPor
            // carries a direction. EstablecerFiltro rewrites these keys after calling here.
            SetSessionObject("OrdenadoPorAnterior", "");

            var res = RALVAVEX.GRSalas.BC.EDIFICIO.Listar(txtNombre.Text, chkBaja.Checked, idPais, idZonaHoraria, OrdenadoPor);

            grdBuscar.DataSource = res;                       
            
            //Nuevo Rellistar
            Session["ListadoEdificio"] = res;

            // A new search always shows the first page.
            if (grdBuscar.PageCount > 0) grdBuscar.PageIndex = 0;
            grdBuscar.DataBind();

            lblNumRegistros.Text = string.Empty;
            // The label shows the resource text followed by the count, e.g. "... [12  ...]". With
            // no rows it stays empty.
            if (res.Count() > 0) lblNumRegistros.Text = Resources.Resource.ResultadoBusqueda + " [" + res.Count().ToString() + "  " + Resources.Resource.Registros + "]";
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }
    
    /// <summary>
    /// Inside the modal, leaving only closes it. Otherwise the cached list is dropped before going
    /// to Default.aspx.
    /// </summary>
    protected void Salir_Click(object sender, EventArgs e)
    {
        if (Request.Params["TipoBusqueda"] != null)
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            sw.WriteLine("<script>");            
            sw.WriteLine("window.parent.$.modal.close();");
            sw.WriteLine("</script>");

            if (!ClientScript.IsClientScriptBlockRegistered("ScriptActualizaTareas"))
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), ClientID + "ScriptActualizaTareas", sb.ToString(), false);
        }
        else
        {
            Session.Remove("ListadoEdificio");
            Response.Redirect("Default.aspx");
        }
    }

    protected void Buscar_Click(object sender, EventArgs e)
    {
        BuscarDatos("Descripcion");       
    }
     
    protected void Nuevo_Click(object sender, EventArgs e)
    {
        ///************** Funcionalidad de Guardar Filtro ******************//
        GuardarFiltro();

        // Saves the filter first so returning from the edit page restores this search.
        Response.Redirect("Edificio.aspx?existeFiltro=true");
    }

    protected void Excel_Click(object sender, EventArgs e)
    {     
        // Export uses only the cached result of the last search or sort, never the current control
        // values.
        if (GetSessionObject("ListadoEdificio") == null)
        {
            base.MostrarMensajeError("No se ha encontrado la fuente de datos para exportar a Excel");
            return;
        }

        // ExcelReport.aspx, opened in the popup below, is given the data under this session key.
        Session.Add("__dataToExportToExcel__", GetSessionObject("ListadoEdificio"));

        StringBuilder sb = new StringBuilder();
        StringWriter sw = new StringWriter(sb);
        sw.WriteLine("<script>");
        // Centres a 900x650 popup. On a 1920x1040 available screen this gives Left (1920-900)/2 =
        // 510 and Top (1040-650)/2 = 195.
        sw.WriteLine("var Top = (screen.availHeight - 650) / 2;");
        sw.WriteLine("var Left = (screen.availWidth - 900) / 2;");
        sw.WriteLine("FrmBusquedaCtrlPadre = window.open('Includes/ExcelReport.aspx', 'FrmExcelReport', 'titlebar=yes,status=yes, resizable=yes, menubar=yes, height=650px,width=900px,top=' + Top + ',left=' + Left);");
        sw.WriteLine("</script>");

        if (!ClientScript.IsClientScriptBlockRegistered("ScriptExcel"))
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ScriptExcel", sb.ToString(), false);
    }

    /// <summary>
    /// Takes a snapshot of the filter controls, the sort state and the current grid page, and
    /// stores it under FiltroAnterior for EstablecerFiltro to read.
    /// </summary>
    private void GuardarFiltro()
    {
        try
        {
            FiltroEdificio filtroEdificio = new FiltroEdificio();
            
            filtroEdificio.NOMBRE = txtNombre.Text;
            filtroEdificio.BAJA = chkBaja.Checked;
            
            filtroEdificio.ID_PAIS = null;
            if (cboPais.SelectedValue != string.Empty) filtroEdificio.ID_PAIS = int.Parse(cboPais.SelectedValue);         
            
            filtroEdificio.ID_ZONA_HORARIA = null;
            if (cboZonaHoraria.SelectedValue != string.Empty) filtroEdificio.ID_ZONA_HORARIA = int.Parse(cboZonaHoraria.SelectedValue);

            if (this.GetSessionObject("OrdenadoPorAnterior") != null)
            {
                filtroEdificio.OrderColumn = this.GetSessionObject("OrdenadoPorAnterior").ToString();
            }
            else
            {
                filtroEdificio.OrderColumn = "";
            }

            if (this.GetSessionObject("IsAscending") != null)
            {
                // The direction is normalised: any stored value other than " asc" is saved as "
                // desc".
                if (this.GetSessionObject("IsAscending").ToString() == " asc")
                { filtroEdificio.OrderDirection = " asc"; }
                else
                { filtroEdificio.OrderDirection = " desc"; }
            }
            else
            { filtroEdificio.OrderDirection = " asc"; }

            filtroEdificio.PageIndex = grdBuscar.PageIndex;

            base.SetSessionObject("FiltroAnterior", filtroEdificio);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }
    /// <summary>
    /// Restores the filter saved by GuardarFiltro. The order of steps matters: BuscarDatos resets
    /// the sort keys and jumps to page 0, so the saved sort and page index are applied after it,
    /// and the grid is bound a second time.
    /// </summary>
    private void EstablecerFiltro()
    {
        try
        {
            //***** Funcionalidad de Guardar Filtro Recuperacion del Filtro

            if (base.GetSessionObject("FiltroAnterior") != null)
            {
                FiltroEdificio filtroEdificio = (FiltroEdificio)base.GetSessionObject("FiltroAnterior");

                txtNombre.Text = filtroEdificio.NOMBRE.ToString();
                chkBaja.Checked = filtroEdificio.BAJA.Value;

                if (filtroEdificio.ID_PAIS.HasValue) cboPais.SelectedValue = filtroEdificio.ID_PAIS.Value.ToString();
                else cboPais.SelectedValue = string.Empty;

                if (filtroEdificio.ID_ZONA_HORARIA.HasValue) cboZonaHoraria.SelectedValue = filtroEdificio.ID_ZONA_HORARIA.Value.ToString();
                else cboZonaHoraria.SelectedValue = string.Empty;

                String columnaOrdenacion = "Descripcion";
                // An empty saved column falls back to Descripcion. Since directions keep their
                // leading space, "Nombre" with " desc" becomes "Nombre  desc".
                if (filtroEdificio.OrderColumn != string.Empty) columnaOrdenacion = filtroEdificio.OrderColumn;
                
                string sortDirec = " asc";
                if (filtroEdificio.OrderDirection != string.Empty) sortDirec = filtroEdificio.OrderDirection;

                columnaOrdenacion = columnaOrdenacion + " " + sortDirec;

                BuscarDatos(columnaOrdenacion);
                SetSessionObject("IsAscending", sortDirec);
                SetSessionObject("OrdenadoPorAnterior", filtroEdificio.OrderColumn);
                // The DataSource set by BuscarDatos is still in place, so this bind shows the
                // saved page of the same result.
                grdBuscar.PageIndex = filtroEdificio.PageIndex;
                grdBuscar.DataBind();

                // The filter is consumed, so it is restored only once.
                SetSessionObject("FiltroAnterior", null);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Handles a click on a header LinkButton, whose CommandName is the column. The direction flips
    /// on each click on the same column and resets to " asc" on a new column. For example, with
    /// Nombre sorted " asc", clicking Nombre gives "Nombre desc", and clicking Pais next gives
    /// "Pais asc".
    /// </summary>
    public void OrdenarPor(object sender, EventArgs e)
    {
        string ascString = " asc";
        if (base.GetSessionObject("IsAscending") != null) ascString = this.GetSessionObject("IsAscending").ToString();
        
        string columValor = "";


        if (Request.Params["TipoBusqueda"] != null)
        {
            // List mode keeps its own last-column key, so its sort state is kept apart from the
            // normal page's.
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
                columValor = this.GetSessionObject("OrdenadoPorAnteriorLista").ToString();
            else
                columValor = this.GetSessionObject("OrdenadoPorAnterior").ToString();
        }
        else if (base.GetSessionObject("OrdenadoPorAnterior") != null)
        {
            columValor = this.GetSessionObject("OrdenadoPorAnterior").ToString();
        }       
       

        string ordenadoPor = ((LinkButton)sender).CommandName.ToString();

        // The stored value keeps its leading space, so " desc" is matched with the space included.
        if (ascString.StartsWith(" desc"))
        {
            base.SetSessionObject("IsAscending", " asc");
            ascString = " asc";
        }
        else
        {
            base.SetSessionObject("IsAscending", " desc");
            ascString = " desc";
        }

        //Si se ordena por otro campo se Ordena Asc
        if (ordenadoPor.ToLower() != columValor.ToLower())
        {
            base.SetSessionObject("IsAscending", " asc");
            ascString = " asc";
        }

        string cabecera = ((LinkButton)sender).CommandName.ToString() + ascString;

        #region "Parametros"
        Nullable<int> idPais = null;
        if (cboPais.SelectedValue != string.Empty) idPais = int.Parse(cboPais.SelectedValue);
        
        Nullable<int> idZonaHoraria = null;
        if (cboZonaHoraria.SelectedValue != string.Empty) idZonaHoraria = int.Parse(cboZonaHoraria.SelectedValue);
        #endregion

        var res = RALVAVEX.GRSalas.BC.EDIFICIO.Listar(txtNombre.Text, chkBaja.Checked, idPais, idZonaHoraria, cabecera);
           
        
        // Records the clicked column so that the next click on it toggles the direction.
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
                base.SetSessionObject("OrdenadoPorAnteriorLista", ordenadoPor);
            else
                base.SetSessionObject("OrdenadoPorAnterior", ordenadoPor);
        }
        else
        {
            base.SetSessionObject("OrdenadoPorAnterior", ordenadoPor);
        }
         
        grdBuscar.DataSource = res;
        //Nuevo Rellistar
        Session["ListadoEdificio"] = res;

        // PageIndex is left unchanged, so the grid stays on the current page of the newly sorted
        // result.
        grdBuscar.DataBind();
    }

    /// <summary>
    /// For header rows, marks the sorted column with CSS class asc or desc. For data rows, adds
    /// hover colouring, adds a click handler that posts the row index, and shows the country.
    /// </summary>
    protected void grdBuscar_RowDataBound(object sender, GridViewRowEventArgs e)
    {       
        try
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    if (base.GetSessionObject("OrdenadoPorAnterior") != null && base.GetSessionObject("OrdenadoPorAnterior").ToString() != string.Empty)
                    {
                        for (int i = 0; i <= e.Row.Cells.Count - 1; i++)
                        {

                            // Each header cell is expected to hold its LinkButton at control
                            // position 1.
                            LinkButton lnkbtn = (LinkButton)e.Row.Cells[i].Controls[1];
                            string commandName = lnkbtn.CommandName;

                            // A substring match: any column whose CommandName contains the stored
                            // column name gets the class.
                            if (commandName.Contains(base.GetSessionObject("OrdenadoPorAnterior").ToString()))
                            {
                                if (base.GetSessionObject("IsAscending").ToString().Trim().ToLower() == "asc")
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
                    e.Row.Style.Add("cursor", "hand");
                    e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='#DBDDDE'");
					e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=''");
                    // FilaSeleccionada posts this index back, and ExecuteEvent then passes it to
                    // SeleccionRegistro.
                    e.Row.Attributes.Add("onclick", "FilaSeleccionada(" + e.Row.RowIndex.ToString() + ");");

                    String idPais = ((TextBox)e.Row.FindControl("txtIdPais")).Text;

                    if (idPais != string.Empty)
                    {
                        RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPais[] pais = (RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPais[])(base.GetSessionObject("PAISES_SESION"));

                        // Looks up the name in the session country array. If the array or the id
                        // is missing, the name is null and the cell shows only the id, e.g. "[5]
                        // ".
                        string pais_descripcion = pais?.Where(r => r.ID_PAIS == int.Parse(idPais)).FirstOrDefault()?.DESC_PAIS;

                        ((TextBox)e.Row.FindControl("txtDescPais")).Text = "[" + idPais + "]  " + pais_descripcion;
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
    /// Pages through the result cached in ListadoEdificio instead of querying again, and leaves
    /// edit mode before binding.
    /// </summary>
    protected void grdBuscar_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        grdBuscar.PageIndex = e.NewPageIndex;

        if (grdBuscar.EditIndex != -1)
            grdBuscar.EditIndex = -1;

        grdBuscar.DataSource = Session["ListadoEdificio"];
        grdBuscar.DataBind();
    }
}
