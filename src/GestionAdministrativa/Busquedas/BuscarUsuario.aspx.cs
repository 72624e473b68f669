/*
 * Searches user records and lists them in a paged, sortable grid. The filter text boxes and the
 * active checkbox feed USUARIO.Listar, and the resulting query is bound to grdBuscar and kept in
 * session under ListadoUsuario for paging and Excel export. The TipoBusqueda=lista parameter
 * switches to the empty master page and makes a row click talk to the parent window's modal
 * instead of opening Usuario.aspx. Sort state lives in the session keys IsAscending,
 * OrdenadoPorAnterior and OrdenadoPorAnteriorLista; BuscarDatos resets them and OrdenarPor toggles
 * them. Before going to Usuario.aspx the filter, sort and page are saved as FiltroAnterior, and a
 * later load with existeFiltro restores them once.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using RALVAVEX.GRSalas.BC;
using System.Web.UI.HtmlControls;
using RALVAVEX.GRSalas.BC.Util;
using System.Linq.Dynamic;
using System.Data.Linq;
using System.Collections.Generic;

public partial class BuscarUsuario : PageBase
{
    /// <summary>
    /// Runs before the master page is fixed, which is the only stage where MasterPageFile may be
    /// set. A user agent containing AppleWebKit, Unknown or Chrome after its first character clears
    /// the browser adapters. Any TipoBusqueda other than lista, or none at all, gets the full
    /// MasterPage.master.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Si es un dispositivo Apple usamos el adaptador estandard
        if (Request.UserAgent?.IndexOf("AppleWebKit") > 0 ||
       Request.UserAgent?.IndexOf("Unknown") > 0 || Request.UserAgent?.IndexOf("Chrome") > 0)
        {
            //Antes de empezar a añadir una clase hay que indica a .NET que no use ningún adaptador
            Request.Browser.Adapters.Clear();
        }

        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                // lista is the mode this page closes through window.parent's modal, and it uses
                // the empty master.
                this.Page.MasterPageFile = "~/MasterPageEmpty.master";
                return;
            }
            else
            {
                this.Page.MasterPageFile = "~/MasterPage.master";
                return;
            }
        }
        else
        {
            this.Page.MasterPageFile = "~/MasterPage.master";
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A new session has none of the sort or filter keys, so the request is sent to
        // SessionTimeOut.aspx. Response.Redirect without a second argument ends the response here.
        if (this.Session.IsNewSession)
        {
            Response.Redirect("SessionTimeOut.aspx");
        }
        CompruebaUsuario();

        EstablecerApariencia();

        // Runs on every request, postback or not, so a row click posted through the
        // __EVENTTARGET_FNC and __EVENTARGUMENT_FNC fields is handled before the first-load search
        // below.
        this.ExecuteEvent(Request["__EVENTTARGET_FNC"], Request["__EVENTARGUMENT_FNC"]);

        if (!this.Page.IsPostBack)
        {

            if (Request.Params["TipoBusqueda"] != null)
            {
                // Seeds the lista sort key that OrdenarPor later reads without a null check.
                if (Request.Params["TipoBusqueda"].ToString() == "lista")
                    SetSessionObject("OrdenadoPorAnteriorLista", "descripcion");
            }

            SetSessionObject("IsAscending", " asc");
            SetSessionObject("OrdenadoPorAnterior", "");

            // The first search sorts by Descripcion. BuscarDatos also rewrites the two sort keys
            // set just above.
            BuscarDatos("Descripcion");

            // existeFiltro=false discards a saved filter, and any other value restores it through
            // EstablecerFiltro, which searches a second time. Without the parameter, a saved
            // filter stays in session untouched.
            if (Request.Params["existeFiltro"] != null)
            {
                if (Request.Params["existeFiltro"].ToString() == "false")
                {
                    SetSessionObject("FiltroAnterior", null);
                }
                else
                {
                    EstablecerFiltro();
                }
            }

        }
    }

    private void EstablecerApariencia()
    {
        this.Page.Title = rmGlobal("BusquedaUsuariosAdministradores");
        ToolbarBusqueda.Titulo = rmGlobal("BusquedaUsuariosAdministradores");
    }

    public void ExecuteEvent(string eventTarget, string eventArg)
    {
        switch (eventTarget)
        {

            case "filaSeleccionada": //Se ha elegido una nueva fila de la BBDD
                // eventArg is a row index within the grid's current page, the same kind of value
                // grdBuscar_RowDataBound writes into each row's onclick.
                SeleccionRegistro(eventArg);
                break;

        }
    }

    private void SeleccionRegistro(String idFila)
    {
        // The key is read from the txtCodigo TextBox of the clicked row, not from the data source.
        // int.Parse throws on a non-numeric argument, and an index outside the current page's rows
        // also throws.
        string id = ((TextBox)grdBuscar.Rows[int.Parse(idFila)].FindControl("txtCodigo")).Text;
 
        try
        {
            if (Request.Params["TipoBusqueda"] != null)
            {
                // In lista mode the parent window is only told of the choice when
                // Fnc_Actualiza_Busqueda is present; without it, a click does nothing.
                if (Request.Params["TipoBusqueda"].ToString() == "lista")
                {
                    //Hay que actualizar los campos de la ventana padre
                    if (Request.Params["Fnc_Actualiza_Busqueda"] != null)
                    {
                        StringBuilder strbScript = new StringBuilder();
                        //Creo un script con una función propia
                        StringWriter writer = new StringWriter(strbScript);
                        //Script para general la página
                        writer.WriteLine("<script>");
                        String strFuncion = Request.Params["Fnc_Actualiza_Busqueda"].ToString();
                        // Only ActualizaUsuario adds a callback to the parent's
                        // ActualizaBusquedaAbogado. Any other value just closes the modal.
                        switch (strFuncion)
                        {
                            case "ActualizaUsuario":
                                writer.WriteLine("window.parent.ActualizaBusquedaAbogado(" + id + ",'ActualizaAbogado');");
                                break;
                        }
                        writer.WriteLine("window.parent.$.modal.close();");
                        writer.WriteLine("</script>");

                        // The script is registered through ScriptManager under a ClientID-prefixed
                        // key. The final false means no script tags are added, because the text
                        // already carries its own.
                        if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptActualizaTareasBusq"))
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), this.ClientID + "ScriptActualizaTareasBusq", writer.ToString(), false);
                        }
                    }
                }
                else
                {
                    AbrirEdicion(id);
                }
            }
            else
            {
                AbrirEdicion(id);
            }
        }
        catch (Exception exc)
        {
            throw new Exception(exc.Message);
        }
    }

    private void AbrirEdicion(String id)
    {
        try
        {
            GuardarFiltro();
            SetSessionObject("ID", id);
            // With endResponse true the redirect would raise ThreadAbortException into the catch
            // below; false lets the lifecycle finish instead. existeFiltro=true matches the flag
            // Page_Load checks before restoring a filter.
            Response.Redirect("Usuario.aspx?existeFiltro=true", false);
        }
        catch (Exception exc)
        {
            throw new Exception(exc.Message);
        }
    }

    /// <summary>
    /// OrdenadoPor is the sort expression for USUARIO.Listar: a column name, optionally followed by
    /// a direction, for example Descripcion, or Nombre  desc when built by EstablecerFiltro. Each
    /// call clears the session sort state, so a caller that needs another state must write it
    /// afterwards, as EstablecerFiltro does.
    /// </summary>
    private void BuscarDatos(string OrdenadoPor)
    {
        try
        {
            SetSessionObject("IsAscending", " asc");
            SetSessionObject("OrdenadoPorAnterior", "");

            IQueryable q = USUARIO.Listar(txtNombre.Text, txtApellidos.Text, txtEmail.Text, chkActivo.Checked, OrdenadoPor);

            grdBuscar.DataSource = q;
            // The query object is kept in session so that paging and Excel export reuse it without
            // reading the form again.
            this.Session["ListadoUsuario"] = q;

            // A new search always starts on the first page.
            if (grdBuscar.PageCount > 0)
                grdBuscar.PageIndex = 0;
            grdBuscar.DataBind();

            lblNumRegistros.Text = string.Empty;

            // With 12 matches the label reads the ResultadoBusqueda text followed by [12  and the
            // Registros text]. With no matches it stays empty.
            if (q.Count() > 0)
            {
                lblNumRegistros.Text = Resources.Resource.ResultadoBusqueda + " [" + q.Count().ToString() + "  " + Resources.Resource.Registros + "]";
            }

        }
        catch (Exception exc)
        {
            throw new Exception(exc.Message);
        }
    }

    #region Eventos Barra Navegación
    protected void Salir_Click(object sender, EventArgs e)
    {
        // Any TipoBusqueda value counts here, not only lista. In that case exit only closes the
        // parent modal and keeps ListadoUsuario in session.
        if (Request.Params["TipoBusqueda"] != null)
        {
            StringBuilder strbScript = new StringBuilder();
            //Creo un script con una función propia
            StringWriter writer = new StringWriter(strbScript);
            //Script para general la página
            writer.WriteLine("<script>");
            writer.WriteLine("window.parent.$.modal.close();");
            writer.WriteLine("</script>");

            if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptActualizaTareas"))
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), this.ClientID + "ScriptActualizaTareas", writer.ToString(), false);
            }
        }
        else
        {
            // A standalone exit drops the cached query before going to Default.aspx.
            this.Session.Remove("ListadoUsuario");
            Response.Redirect("Default.aspx");
        }
    }

    protected void Buscar_Click(object sender, EventArgs e)
    {
        BuscarDatos("Descripcion");
    }

    protected void Nuevo_Click(object sender, EventArgs e)
    {
        // Unlike AbrirEdicion, no ID is written to session before opening Usuario.aspx.
        GuardarFiltro();
        Response.Redirect("Usuario.aspx?existeFiltro=true");
    }

    protected void Excel_Click(object sender, EventArgs e)
    {
        // Export needs a query stored by an earlier search or sort.
        if (GetSessionObject("ListadoUsuario") == null)
        {
            MostrarMensajeError("No se ha encontrado la fuente de datos para exportar a Excel");
            return;
        }

        // The stored query is placed under a second key, __dataToExportToExcel__, before the
        // Includes/ExcelReport.aspx popup is opened.
        Session.Add("__dataToExportToExcel__", GetSessionObject("ListadoUsuario"));

        StringBuilder strbScript = new StringBuilder();
        //Creo un script con una función propia
        StringWriter writer = new StringWriter(strbScript);

        //Script para general la página
        writer.WriteLine("<script>");
        // Centers the 900 by 650 window; for example, an available height of 1050 gives Top =
        // (1050 - 650) / 2 = 200.
        writer.WriteLine("var Top = (screen.availHeight - 650) / 2;");
        writer.WriteLine("var Left = (screen.availWidth - 900) / 2;");
        writer.WriteLine("FrmBusquedaCtrlPadre = window.open('Includes/ExcelReport.aspx', 'FrmExcelReport', 'titlebar=yes,status=yes, resizable=yes, menubar=yes, height=650px,width=900px,top=' + Top + ',left=' + Left);");
        writer.WriteLine("</script>");
        if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptExcel"))
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ScriptExcel", writer.ToString(), false);
        }
    }
    #endregion

    #region funciones paginación
    /// <summary>
    /// Snapshots the form, the sort state and the grid page into FiltroAnterior so that
    /// EstablecerFiltro can rebuild the same view later. Any IsAscending value other than " asc" is
    /// saved as " desc", and a missing one as " asc".
    /// </summary>
    private void GuardarFiltro()
    {
        try
        {
            FiltroUsuario filtroAnterior = new FiltroUsuario();
            filtroAnterior.NOMBRE = txtNombre.Text;
            filtroAnterior.APELLIDOS = txtApellidos.Text;
            filtroAnterior.EMAIL = txtEmail.Text;
            filtroAnterior.ACTIVO = chkActivo.Checked;

            if (GetSessionObject("OrdenadoPorAnterior") != null)
            {
                filtroAnterior.OrderColumn = GetSessionObject("OrdenadoPorAnterior").ToString();
            }
            else
            {
                filtroAnterior.OrderColumn = "";
            }

            if (GetSessionObject("IsAscending") != null)
            {
                if (GetSessionObject("IsAscending").ToString() == " asc")
                {
                    filtroAnterior.OrderDirection = " asc";
                }
                else
                {
                    filtroAnterior.OrderDirection = " desc";
                }
            }
            else
            {
                filtroAnterior.OrderDirection = " asc";
            }

            filtroAnterior.PageIndex = grdBuscar.PageIndex;

            SetSessionObject("FiltroAnterior", filtroAnterior);
        }
        catch (Exception exc)
        {
            throw new Exception(exc.Message);
        }
    }

    /// <summary>
    /// Restores a FiltroAnterior saved by GuardarFiltro and then deletes it, so the restore happens
    /// only once.
    /// </summary>
    private void EstablecerFiltro()
    {
        try
        {
            if (GetSessionObject("FiltroAnterior") != null)
            {
                FiltroUsuario filtroAnterior = (FiltroUsuario)GetSessionObject("FiltroAnterior");

                txtNombre.Text = filtroAnterior.NOMBRE.ToString();
                txtApellidos.Text = filtroAnterior.APELLIDOS.ToString();
                txtEmail.Text = filtroAnterior.EMAIL.ToString();
                chkActivo.Checked = filtroAnterior.ACTIVO.Value;

                // An empty saved column falls back to Descripcion. Joining with a space turns
                // Nombre and " desc" into Nombre  desc, with two spaces.
                string campoOrden = "Descripcion";
                if (filtroAnterior.OrderColumn != string.Empty)
                {
                    campoOrden = filtroAnterior.OrderColumn;
                }
                string sentidoOrden = " asc";
                if (filtroAnterior.OrderDirection != string.Empty)
                {
                    sentidoOrden = filtroAnterior.OrderDirection;
                }
                campoOrden = campoOrden + " " + sentidoOrden;

                // BuscarDatos resets the sort keys and the page, so the saved direction, column
                // and page index are written back only after it returns. The second DataBind
                // reuses the DataSource that BuscarDatos set.
                BuscarDatos(campoOrden);
                SetSessionObject("IsAscending", sentidoOrden);
                SetSessionObject("OrdenadoPorAnterior", filtroAnterior.OrderColumn);
                grdBuscar.PageIndex = filtroAnterior.PageIndex;
                grdBuscar.DataBind();
                SetSessionObject("FiltroAnterior", null);
            }
        }
        catch (Exception exc)
        {
            throw new Exception(exc.Message);
        }
    }
    #endregion

    #region funciones ordenacion columnas Grid

    /// <summary>
    /// Bound to header LinkButtons whose CommandName is the column to sort. Clicking the column
    /// already sorted flips the direction, and any other column starts ascending. For example, with
    /// state " asc" and previous column Email, clicking Email gives Email desc, while clicking
    /// Nombre gives Nombre asc.
    /// </summary>
    public void OrdenarPor(object sender, EventArgs e)
    {
        string IsAscending = " asc";

        if (GetSessionObject("IsAscending") != null)
        {
            IsAscending = GetSessionObject("IsAscending").ToString();
        }

        string OrdenadoPorAnterior = "";
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                // In lista mode the column is tracked under OrdenadoPorAnteriorLista, which
                // Page_Load seeds. Both ToString calls in this branch assume their key exists.
                OrdenadoPorAnterior = GetSessionObject("OrdenadoPorAnteriorLista").ToString();
            }
            else
            {
                OrdenadoPorAnterior = GetSessionObject("OrdenadoPorAnterior").ToString();
            }
        }
        else
        {
            if (GetSessionObject("OrdenadoPorAnterior") != null)
            {
                OrdenadoPorAnterior = GetSessionObject("OrdenadoPorAnterior").ToString();
            }
        }

        string ColumnName = ((LinkButton)sender).CommandName.ToString();

        if (IsAscending.StartsWith(" desc"))
        {
            SetSessionObject("IsAscending", " asc");
            IsAscending = " asc";
        }
        else
        {
            SetSessionObject("IsAscending", " desc");
            IsAscending = " desc";
        }

        // Column names are compared case-insensitively, so the seeded descripcion matches a
        // Descripcion header.
        if (ColumnName.ToLower() != OrdenadoPorAnterior.ToLower())
        {
            SetSessionObject("IsAscending", " asc");
            IsAscending = " asc";
        }

        // IsAscending already starts with a space, so the expression becomes, for example, Email
        // desc.
        string OrdenadoPor = ((LinkButton)sender).CommandName.ToString() + IsAscending;
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                SetSessionObject("OrdenadoPorAnteriorLista", ColumnName);
            }
            else
            {
                SetSessionObject("OrdenadoPorAnterior", ColumnName);
            }
        }
        else
        {
            SetSessionObject("OrdenadoPorAnterior", ColumnName);
        }

        // Unlike BuscarDatos, this keeps the grid's current page index and does not recompute the
        // record count label.
        IQueryable q = USUARIO.Listar(txtNombre.Text, txtApellidos.Text, txtEmail.Text, chkActivo.Checked, OrdenadoPor);

        grdBuscar.DataSource = q;
        this.Session["ListadoUsuario"] = q;

        grdBuscar.DataBind();
    }
    #endregion

    #region funciones toolbar de paginación

    protected void grdBuscar_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        try
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    // Header cells are marked only from OrdenadoPorAnterior, a key OrdenarPor
                    // leaves unchanged in lista mode.
                    if (GetSessionObject("OrdenadoPorAnterior")!=null && GetSessionObject("OrdenadoPorAnterior").ToString() != string.Empty)
                    {
                        //Si existe GrdOrdenaPor significa que se ha pinchado anteriormente en una cabecera de columna
                        for (int i = 0; i <= e.Row.Cells.Count - 1; i++)
                        {
                            //Se debe pasar como parámetro a la función OrdenarPor el literal de cómo debe ordenarse la consulta LINQ
                            //Para ello en el código de la página hay que poner en lugar del TemplateField
                            //				<asp:TemplateField>
                            //                <HeaderTemplate>
                            //				  	  <asp:LinkButton ..... CommandName="Descripcion" ....> ya que internamente se hace constar como un LinkButton		
                            string valorPropertyDelLink = ((LinkButton)e.Row.Cells[i].Controls[1]).CommandName;
                            // Contains is a substring test, so a stored Nombre would also mark a
                            // column whose CommandName is NombreCompleto.
                            if (valorPropertyDelLink.Contains(GetSessionObject("OrdenadoPorAnterior").ToString()))
                            {
                                // IsAscending is trimmed and lowered to asc or desc, and the
                                // result becomes the header cell's CSS class.
                                if (GetSessionObject("IsAscending").ToString().Trim().ToLower() == "asc")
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
                    //Poner aquí tratamiento de filas o columnas del Grid
                    e.Row.Style.Add("cursor", "hand");
                    e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='#DBDDDE'");
                    e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=''");
                    // RowIndex counts from the top of the current page, matching how
                    // SeleccionRegistro indexes grdBuscar.Rows.
                    e.Row.Attributes.Add("onclick", "FilaSeleccionada(" + e.Row.RowIndex.ToString() + ");");

                    break;
            }
        }
        catch (Exception exc)
        {
            throw new Exception(exc.Message);
        }
    }

    protected void grdBuscar_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        grdBuscar.PageIndex = e.NewPageIndex;

        //esto plantea un problema: al ordenar por columnas no se está pasando el EditIndex
        //y salta el error: The EditIndex of the GridView 'ctl00$ContentPlaceHolder$grdBuscar' is out of range.
        //Por defecto el EditIndex =-1
        if (grdBuscar.EditIndex != -1)
        {
            grdBuscar.EditIndex = -1;
        }

        // Rebinds the query cached by the last search or sort. Paging keeps that order but ignores
        // any changes made to the filter boxes since.
        grdBuscar.DataSource = Session["ListadoUsuario"];
        grdBuscar.DataBind();
    }
    #endregion
}
