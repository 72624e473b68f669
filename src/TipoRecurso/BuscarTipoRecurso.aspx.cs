/*
 * Lists resource types on a search screen that runs either as a full page or, with
 * TipoBusqueda=lista, inside a parent window's modal. BuscarDatos and OrdenarPor query
 * TIPO_RECURSO.Listar with the description box, the baja check box, the user's language id and a
 * sort string, and cache the rows in session ListadoTipoRecurso for paging and Excel export.
 * Picking a row either sends its code to the parent through window.parent.Actualiza, or saves the
 * filter and opens TipoRecurso.aspx. A saved filter is restored once on return, while IsAscending
 * and OrdenadoPorAnterior carry the sort state between requests.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using RALVAVEX.GRSalas.BC;
using System.Text;
using System.IO;
using System.Linq.Dynamic;
using System.Globalization;


public partial class BuscarTipoRecurso : PageBase
{
    #region Eventos de la pagina
    /// <summary>
    /// A user agent containing AppleWebKit, Unknown or Chrome after its first character has its
    /// browser control adapters cleared. A null user agent leaves them in place.
    /// </summary>
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        if (Request.UserAgent?.IndexOf("AppleWebKit") > 0
            || Request.UserAgent?.IndexOf("Unknown") > 0
            || Request.UserAgent?.IndexOf("Chrome") > 0)
        {
            Request.Browser.Adapters.Clear();
        }

        // The master page can only be set in PreInit, so the mode is chosen here. A value of lista
        // gets the empty master; any other value, or no parameter, gets the full master.
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                Page.MasterPageFile = "~/MasterPageEmpty.master";
            }
            else
                Page.MasterPageFile = "~/MasterPage.master";
        }
        else
            Page.MasterPageFile = "~/MasterPage.master";
    }

    /// <summary>
    /// Carga de la página
    /// </summary>
    /// <param name="sender">Objeto que originó el evento</param>
    /// <param name="e">Parámetros adicionales</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // A new session has lost the cached list and sort state, so the user goes to the timeout
        // page. The one-argument Response.Redirect ends the response.
        if (this.Session.IsNewSession)
        {
            Response.Redirect("SessionTimeOut.aspx");
        }

        CompruebaUsuario();
        
        EstablecerApariencia();
        // Row selections posted through the custom event fields are handled before the first-load
        // search, against the grid rows rebuilt from view state.
        this.ExecuteEvent(Request["__EVENTTARGET_FNC"], Request["__EVENTARGUMENT_FNC"]);

        if (!Page.IsPostBack)
        {
            if (Request.Params["TipoBusqueda"] != null)
            {
                if (Request.Params["TipoBusqueda"].ToString() == "lista")
                {
                    // Seeds the list-mode previous field. In list mode, a first click on a header
                    // whose CommandName is Descripcion in any case therefore compares equal and
                    // sorts descending. In full-page mode, OrdenadoPorAnterior starts empty, so a
                    // first click sorts ascending.
                    SetSessionObject("OrdenadoPorAnteriorLista", "descripcion");
                }
            }
            SetSessionObject("IsAscending", " asc");
            SetSessionObject("OrdenadoPorAnterior", "");
            BuscarDatos("Descripcion");

            // existeFiltro=false drops any saved filter. Any other value restores it through
            // EstablecerFiltro, which searches again over the default search just made. Without
            // the parameter, the saved filter stays in session untouched.
            if (Request.Params["existeFiltro"] != null)
            {
                if (Request.Params["existeFiltro"].ToString() == "false")
                {
                    SetSessionObject("FiltroAnterior", null);
                }
                else
                    EstablecerFiltro();
            }
        }
    }
    /// <summary>
    /// Establecemos la apariencia
    /// </summary>
    private void EstablecerApariencia()
    {
        this.Page.Title = rmGlobal("BusquedaRecursoSala");
        ToolbarBusqueda.Titulo = rmGlobal("BusquedaRecursoSala");
    }

    public void ExecuteEvent(string eventTarget, string eventArg)
    {
        if (eventTarget != string.Empty)
        {
            switch (eventTarget)
            {
                case "filaSeleccionada":
                    string FilaSeleccionada = eventArg;
                    SeleccionRegistro(FilaSeleccionada);
                    break;
            }
        }
    }

    /// <summary>
    /// Tenemos que abrir la edición del registro seleccionado
    /// </summary>
    /// <param name="idFila">Fila seleccionada</param>
    private void SeleccionRegistro(string idFila)
    {
        // idFila is the row index within the current grid page, written into each row's onclick by
        // grdBuscar_RowDataBound. txtCodigo holds the record code.
        string idReg = ((TextBox)grdBuscar.Rows[Int32.Parse(idFila)].FindControl("txtCodigo")).Text;

        try
        {
            if (Request.Params["TipoBusqueda"] != null)
            {
                if (Request.Params["TipoBusqueda"].ToString() == "lista")
                {
                    // In list mode without Fnc_Actualiza_Busqueda, nothing is sent back and the
                    // modal stays open.
                    if (Request.Params["Fnc_Actualiza_Busqueda"] != null)
                    {
                        StringBuilder r = new StringBuilder();
                        StringWriter wri = new StringWriter(r);
                        wri.WriteLine("<script>");

                        string fnc_Actualiza_Busqueda = Request.Params["Fnc_Actualiza_Busqueda"].ToString();
                        // Only Actualiza writes a call into the parent. Any other value still
                        // closes the modal without passing the code.
                        switch (fnc_Actualiza_Busqueda)
                        {
                            case "Actualiza":
                                // The code is parsed as an integer with the invariant culture and
                                // written back the same way, so only digits and an optional sign
                                // reach the script. Text such as 12a throws FormatException.
                                long codigo = Int64.Parse(idReg.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
                                wri.WriteLine("window.parent.Actualiza(" + codigo.ToString(CultureInfo.InvariantCulture) + ",'Actualiza');");
                                break;
                        }

                        wri.WriteLine("window.parent.$.modal.close();");
                        wri.WriteLine("</script>");

                        if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptActualizaTareasBusq"))
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), this.ClientID + "ScriptActualizaTareasBusq", r.ToString(), false);
                        }
                    }
                }
                else
                    AbrirEdicion(idReg);
            }
            else
                AbrirEdicion(idReg);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Abrimos la página de edición del registro seleccionado
    /// </summary>
    /// <param name="id">Código del registro seleccionado</param>
    private void AbrirEdicion(String id)
    {
        try
        {
            // The filter is saved first so that returning with existeFiltro=true can rebuild the
            // same search, sort and page.
            GuardarFiltro();
            SetSessionObject("ID", id);
            // Passing false does not end the response, so the rest of the page lifecycle still
            // runs after the redirect is set.
            Response.Redirect("TipoRecurso.aspx?existeFiltro=true", false);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Buscar datos
    /// </summary>
    private void BuscarDatos(string OrdenadoPor)
    {
        try
        {
            // ToString is called directly on the IDIOMA session value, so a session without it
            // throws. The language's ID_IDIOMA is passed to Listar.
            string sIdIdioma = GetSessionObject("IDIOMA").ToString();
            int iCultura = 0;
            IDIOMA idioma = new IDIOMA(sIdIdioma);
            if (idioma != null)
            {
                iCultura = idioma.ID_IDIOMA;
            }

            // Every search resets the sort state to ascending with no previous column. Callers
            // that restore a saved sort, such as EstablecerFiltro, must write these keys after
            // this method returns.
            SetSessionObject("IsAscending", " asc");
            SetSessionObject("OrdenadoPorAnterior", "");

            // OrdenadoPor is passed to Listar as is: a column such as Descripcion, optionally
            // followed by a direction.
            var ret = TIPO_RECURSO.Listar(txtDescripcion.Text, chkBaja.Checked, iCultura, OrdenadoPor);
            grdBuscar.DataSource = ret;

            this.Session["ListadoTipoRecurso"] = ret;

            // Returns to the first page so that a new, possibly shorter result set is not shown
            // past its end.
            if (grdBuscar.PageCount > 0)
            {
                grdBuscar.PageIndex = 0;
            }

            grdBuscar.DataBind();

            lblNumRegistros.Text = string.Empty;
            if (ret.Count() > 0)
            {
                // For 5 results, the label reads the ResultadoBusqueda text, then [5, two spaces,
                // the Registros text and ].
                lblNumRegistros.Text = Resources.Resource.ResultadoBusqueda + " [" + ret.Count().ToString() + "  " + Resources.Resource.Registros + "]";
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Evento click en el botón de salir
    /// </summary>
    /// <param name="sender">Objeto que originó el evento</param>
    /// <param name="e">Parámetros adicionales</param>
    protected void Salir_Click(object sender, EventArgs e)
    {
        // With TipoBusqueda present, leaving closes the parent's modal. Otherwise, the cached list
        // is dropped and the user goes to Default.aspx, and the one-argument redirect ends the
        // response.
        if (Request.Params["TipoBusqueda"] != null)
        {
            StringBuilder r = new StringBuilder();
            StringWriter wri = new StringWriter(r);
            wri.WriteLine("<script>");

            wri.WriteLine("window.parent.$.modal.close();");

            wri.WriteLine("</script>");

            if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptActualizaTareas"))
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), this.ClientID + "ScriptActualizaTareas", r.ToString(), false);
            }
            else
            {
                return;
            }
        }
        else
        {
            this.Session.Remove("ListadoTipoRecurso");       
            Response.Redirect("Default.aspx");
        }
    }

    /// <summary>
    /// Se pulsa el botón Buscar
    /// </summary>
    /// <param name="sender">Objeto que originó el evento</param>
    /// <param name="e">Parámetros adicionales</param>
    protected void Buscar_Click(object sender, EventArgs e)
    {
        BuscarDatos("Descripcion");
    }

    protected void Nuevo_Click(object sender, EventArgs e)
    {
        // Saves the current search before opening TipoRecurso.aspx, so that returning with
        // existeFiltro=true restores it.
        GuardarFiltro();
        Response.Redirect("TipoRecurso.aspx?existeFiltro=true");
    }

    /// <summary>
    /// Evento del botón Excel
    /// </summary>
    /// <param name="sender">Objeto que originó el evento</param>
    /// <param name="e">Parámetros adicionales</param>
    protected void Excel_Click(object sender, EventArgs e)
    {
        if (GetSessionObject("ListadoTipoRecurso") == null)
        {
            MostrarMensajeError("No se ha encontrado la fuente de datos para exportar a Excel");
            return;
        }

        // Copies the cached list into __dataToExportToExcel__ and opens ExcelReport.aspx centred
        // on screen. With an available width of 1300 pixels, Left is (1300 - 900) / 2 = 200.
        Session.Add("__dataToExportToExcel__", GetSessionObject("ListadoTipoRecurso"));
        StringBuilder r = new StringBuilder();
        StringWriter wri = new StringWriter(r);
        wri.WriteLine("<script>");
        wri.WriteLine("var Top = (screen.availHeight - 650) / 2;");
        wri.WriteLine("var Left = (screen.availWidth - 900) / 2;");
        wri.WriteLine("FrmBusquedaCtrlPadre = window.open('Includes/ExcelReport.aspx', 'FrmExcelReport', 'titlebar=yes,status=yes, resizable=yes, menubar=yes, height=650px,width=900px,top=' + Top + ',left=' + Left);");
        wri.WriteLine("</script>");
        if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptExcel"))
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ScriptExcel", r.ToString(), false);
        }
    }

    /// <summary>
    /// Captures the description, the check box, the sort column and direction, and the current page
    /// in a FiltroTipoRecurso, which stays in session FiltroAnterior until EstablecerFiltro reads
    /// it.
    /// </summary>
    private void GuardarFiltro()
    {
        try
        {
            FiltroTipoRecurso filtro = new FiltroTipoRecurso();

            filtro.DESCRIPCION = txtDescripcion.Text;
            filtro.BAJA = chkBaja.Checked;
            if (GetSessionObject("OrdenadoPorAnterior") != null)
                filtro.OrderColumn = GetSessionObject("OrdenadoPorAnterior").ToString();
            else
                filtro.OrderColumn = "";

            if (GetSessionObject("IsAscending") != null)
            {
                // A stored direction other than exactly asc with its leading space is saved as
                // desc. A missing direction is saved as asc.
                if (GetSessionObject("IsAscending").ToString() == " asc")
                    filtro.OrderDirection = " asc";
                else
                    filtro.OrderDirection = " desc";
            }
            else
                filtro.OrderDirection = " asc";

            filtro.PageIndex = grdBuscar.PageIndex;

            SetSessionObject("FiltroAnterior", filtro);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    private void EstablecerFiltro()
    {
        try
        {
            // Does nothing when no filter was saved, which leaves the default search from
            // Page_Load in place.
            if (GetSessionObject("FiltroAnterior") != null)
            {
                FiltroTipoRecurso filtro = (FiltroTipoRecurso)GetSessionObject("FiltroAnterior");

                txtDescripcion.Text = filtro.DESCRIPCION.ToString();
                // GuardarFiltro always sets BAJA, so Value is present for filters saved by this
                // page.
                chkBaja.Checked = filtro.BAJA.Value;

                string OrderColumn = "Descripcion";
                if (filtro.OrderColumn != string.Empty)
                    OrderColumn = filtro.OrderColumn;

                string OrderDirection = " asc";
                if (filtro.OrderDirection != string.Empty)
                    OrderDirection = filtro.OrderDirection;

                // An empty column falls back to Descripcion and an empty direction to asc. The
                // direction already starts with a space, so a saved descending sort on Descripcion
                // gives Descripcion, two spaces, desc.
                string OrdenadoPor = OrderColumn + " " + OrderDirection;

                // BuscarDatos resets IsAscending, OrdenadoPorAnterior and the page index, so the
                // saved sort state and page are written back only after it returns.
                BuscarDatos(OrdenadoPor);
                SetSessionObject("IsAscending", OrderDirection);
                SetSessionObject("OrdenadoPorAnterior", filtro.OrderColumn);
                grdBuscar.PageIndex = filtro.PageIndex;
                // Binding again shows the saved page of the data source that BuscarDatos set. The
                // filter is then cleared, so it is applied only once.
                grdBuscar.DataBind();
                SetSessionObject("FiltroAnterior", null);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Toggles the direction on repeated clicks of the same header and starts any other column
    /// ascending. It queries Listar directly rather than through BuscarDatos, which would reset the
    /// sort keys written here.
    /// </summary>
    public void OrdenarPor(object sender, EventArgs e)
    {
        string sOrdenDir = " asc";

        if (GetSessionObject("IsAscending") != null)
        {
            sOrdenDir = GetSessionObject("IsAscending").ToString();
        }

        string sCampoOrdenAnterior = "";
        // The list and standard previous-field keys must already hold values, because ToString is
        // called on them directly. Page_Load seeds OrdenadoPorAnteriorLista in list mode, and
        // BuscarDatos sets OrdenadoPorAnterior.
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                sCampoOrdenAnterior = GetSessionObject("OrdenadoPorAnteriorLista").ToString();
            }
            else
                sCampoOrdenAnterior = GetSessionObject("OrdenadoPorAnterior").ToString();
        }
        else if (GetSessionObject("OrdenadoPorAnterior") != null)
        {
            sCampoOrdenAnterior = GetSessionObject("OrdenadoPorAnterior").ToString();
        }

        string sCampoOrden = ((LinkButton)sender).CommandName.ToString();

        if (sOrdenDir.StartsWith(" desc"))
        {
            SetSessionObject("IsAscending", " asc");
            sOrdenDir = " asc";
        }
        else
        {
            SetSessionObject("IsAscending", " desc");
            sOrdenDir = " desc";
        }

        // Case is ignored, so the seeded descripcion matches Descripcion. Trace: with asc stored
        // and Descripcion as the previous column, clicking Descripcion yields Descripcion desc,
        // while clicking another column yields that column asc.
        if (sCampoOrden.ToLower() != sCampoOrdenAnterior.ToLower())
        {
            SetSessionObject("IsAscending", " asc");
            sOrdenDir = " asc";
        }

        string OrdenadoPor = ((LinkButton)sender).CommandName.ToString() + sOrdenDir;

        string sIdIdioma = GetSessionObject("IDIOMA").ToString();
        int iCultura = 0;
        IDIOMA idioma = new IDIOMA(sIdIdioma);
        if (idioma != null)
        {
            iCultura = idioma.ID_IDIOMA;
        }

        // The clicked column is stored under the key for the current mode, which is where the next
        // click reads it.
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                SetSessionObject("OrdenadoPorAnteriorLista", sCampoOrden);
            }
            else
                SetSessionObject("OrdenadoPorAnterior", sCampoOrden);
        }
        else
            SetSessionObject("OrdenadoPorAnterior", sCampoOrden);

        // The page index is not reset here, so the grid stays on its current page after
        // re-sorting.
        var ret = TIPO_RECURSO.Listar(txtDescripcion.Text, chkBaja.Checked, iCultura, OrdenadoPor);
        grdBuscar.DataSource = ret;

        // Cached so that paging and the Excel export use the newly sorted rows.
        this.Session["ListadoTipoRecurso"] = ret;
        grdBuscar.DataBind();
    }

    #endregion

    #region Eventos del griView

    /// <summary>
    /// Databind de cada fila del griview
    /// </summary>
    /// <param name="sender">Objeto que originó el evento</param>
    /// <param name="e">Parámetros adicionales</param>
    protected void grdBuscar_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        try
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    // Marks the header cell of the sorted column with the asc or desc CSS class.
                    // This is skipped while no column is stored, for example right after
                    // BuscarDatos.
                    if (GetSessionObject("OrdenadoPorAnterior") != null && GetSessionObject("OrdenadoPorAnterior").ToString() != string.Empty)
                    {
                        for (int i = 0; i <= e.Row.Cells.Count - 1; i++)
                        {
                            // Expects the sort LinkButton as the second control in each header
                            // cell. Any other control there makes the cast throw.
                            string ColumnName = ((LinkButton)e.Row.Cells[i].Controls[1]).CommandName;

                            // A case-sensitive substring match, so a stored Descripcion marks
                            // every column whose CommandName contains Descripcion.
                            if (ColumnName.Contains(GetSessionObject("OrdenadoPorAnterior").ToString()))
                            {
                                // IsAscending is trimmed and lowercased, so the stored leading
                                // space does not matter.
                                if (GetSessionObject("IsAscending").ToString().Trim().ToLower() == "asc")
                                {
                                    e.Row.Cells[i].CssClass = "asc";
                                }
                                else
                                    e.Row.Cells[i].CssClass = "desc";
                            }
                        }
                    }
                    break;
                case DataControlRowType.DataRow:
                    e.Row.Style.Add("cursor", "hand");
                    e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='#DBDDDE'");
                    e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=''");
                    // The index sent here is the row's position within the current page, which
                    // SeleccionRegistro reads back.
                    e.Row.Attributes.Add("onclick", "FilaSeleccionada(" + e.Row.RowIndex + ");");
                    break;
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    protected void grdBuscar_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Paging rebinds from the session list instead of querying again, so the rows keep the
        // last sort. Any row in edit mode is cancelled first.
        grdBuscar.PageIndex = e.NewPageIndex;
        if (grdBuscar.EditIndex != -1)
            grdBuscar.EditIndex = -1;

        grdBuscar.DataSource = this.Session["ListadoTipoRecurso"];
        grdBuscar.DataBind();
    }
    #endregion
}
