/*
 * Searches people for a user picker shown inside a parent window's modal, and hands the chosen
 * person's full name and e-mail back to that parent. BuscarDatos fills grdBuscar from one of three
 * sources: a person array cached in session PERSONAS_SESION and filtered in memory, web-service
 * queries for the companies tied to the logged-in user's positions, or USUARIO.ListarParaBusquedas
 * when the user lookup finds nobody. Each result set is cached in session ListadoUsuario, which
 * paging and the Excel export reuse without querying again. A row click posts back as
 * filaSeleccionada and reaches SeleccionRegistro through Page_Load and ExecuteEvent.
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
using RALVAVEX.GRSalas.BC;
using System.Text;
using System.IO;
using RALVAVEX.GRSalas.BC.WSRalvavexBuscador;
using System.Linq.Dynamic.Core;

public partial class BuscarUsuarioGesusu : PageBase
{
    #region Eventos de la pagina
    /// <summary>
    /// Runs before controls are built. When the user agent contains AppleWebKit, Unknown or Chrome
    /// after its first character, the browser control adapters are cleared so controls render their
    /// default output. A null user agent makes every test false, so the adapters stay.
    /// </summary>
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        if (Request.UserAgent?.IndexOf("AppleWebKit") > 0
            || Request.UserAgent?.IndexOf("Unknown") > 0
            || Request.UserAgent?.IndexOf("Chrome") > 0)
        {
            Request.Browser.Adapters.Clear();
        }
    }

    /// <summary>
    /// Handles the custom postback pair sent in __EVENTTARGET_FNC and __EVENTARGUMENT_FNC. Only the
    /// filaSeleccionada target does anything. A missing target is null and matches no case, so an
    /// ordinary postback passes through.
    /// </summary>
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
    /// Carga de la página
    /// </summary>
    /// <param name="sender">Objeto que originó el evento</param>
    /// <param name="e">Parámetros adicionales</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // A new session has lost the person cache and the result list, so the user is sent to the
        // timeout page. Response.Redirect with one argument ends the response, so nothing below
        // runs.
        if (this.Session.IsNewSession)
        {
            Response.Redirect("SessionTimeOut.aspx");
        }

        CompruebaUsuario();

        EstablecerApariencia();
        // Runs on every request before the first-load search, so a row selection is read from the
        // grid rows rebuilt from view state, which are the rows the user clicked on.
        this.ExecuteEvent(Request["__EVENTTARGET_FNC"], Request["__EVENTARGUMENT_FNC"]);

        if (!Page.IsPostBack)
        {
            // Only the first load searches automatically, sorted by nombre. Later searches come
            // from Buscar_Click or OrdenarPor.
            BuscarDatos("nombre");
        }
    }
    /// <summary>
    /// Establecemos la apariencia
    /// </summary>
    private void EstablecerApariencia()
    {
        this.Page.Title = rmGlobal("BusquedaUsuarios");
        ToolbarBusqueda.Titulo = rmGlobal("BusquedaUsuarios");
        ToolbarBusqueda.LinkReservar.Visible = false;
        ToolbarBusqueda.BotonReservar.Visible = false;
    }

    /// <summary>
    /// Tenemos que abrir la edición del registro seleccionado
    /// </summary>
    /// <param name="idFila">Fila seleccionada</param>
    private void SeleccionRegistro(string idFila)
    {
        // idFila is a row index within the current grid page, as written into each row's onclick
        // by grdBuscar_RowDataBound. A non-numeric value makes Int32.Parse throw, and an index
        // past the page's rows throws as well.
        string idReg = ((TextBox)grdBuscar.Rows[Int32.Parse(idFila)].FindControl("txtCodigo")).Text;
        string str_Descripcion = ((TextBox)grdBuscar.Rows[Int32.Parse(idFila)].FindControl("txtDescripcion")).Text;
        string str_Email = ((TextBox)grdBuscar.Rows[Int32.Parse(idFila)].FindControl("txtEmail")).Text;

        try
        {
            StringBuilder r = new StringBuilder();
            StringWriter wri = new StringWriter(r);
            wri.WriteLine("<script>");

            // txtDescripcion holds the full name built in grdBuscar_RowDataBound, not just the
            // first name. JavaScriptStringEncode escapes quotes and backslashes, so a surname with
            // an apostrophe stays inside the single-quoted literal.
            wri.WriteLine("window.parent.ActualizaUsuario('" + HttpUtility.JavaScriptStringEncode(str_Descripcion) + "','" + HttpUtility.JavaScriptStringEncode(str_Email) + "');");
            wri.WriteLine("window.parent.$.modal.close();");

            wri.WriteLine("</script>");

            if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptUser"))
            {
                // Registered through ScriptManager as a startup script, so it runs once the
                // returned page loads, including after a partial postback.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), this.ClientID + "ScriptUser", r.ToString(), false);
            }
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
            // miramos si el usuario en sesion ha accedido mediante sso gestion de usuarios o no
            USUARIO us = (USUARIO)GetSessionObject("USUARIO_SESION");
            // Accumulates the results of every per-company query and stays null until the first
            // one returns.
            WsPersona[] ret = null;

            // The service branch runs only for a logged-in user while no person array is cached.
            // With a cache, the else-if branch filters locally. With neither, the grid is not
            // rebound.
            if (us != null && GetSessionObject("PERSONAS_SESION") == null)
            {
                string Token = GetSessionObject("ID_TOKEN_SESION").ToString();
                string empresaid = "34";
                if (Token != string.Empty)
                {
                    ServiceRalvavexMasterBD wsLectura = new ServiceRalvavexMasterBD();

                    #region llamada a PERSONA Lista

                    // First looks up the logged-in user by name and surnames with an empty
                    // company, to find the positions linked to that person. Only the first match
                    // is used.
                    WsPersona[] pers = wsLectura.Persona_Lista(Token, "", us.NOMBRE, us.APELLIDO1, us.APELLIDO2, "", "", "", "");

                    if (pers != null && pers.FirstOrDefault() != null)
                    {
                        WsPersona p = pers.FirstOrDefault();
                        if (p != null)
                        {
                            // Each position triggers one more query with the search boxes and that
                            // position's company. The results are merged with Union, which drops
                            // items it considers equal.
                            foreach (WsPersonaPuesto pp in p.PERSONA_PUESTO)
                            {
                                // una vez tanemos los empresid que controla la persona hacemos busqueda de nuevo con los metodos del buscador I 
                                empresaid = pp.ID_EMPRESA.ToString();

                                WsPersona[] ret2 = wsLectura.Persona_Lista(Token, empresaid, txtNombre.Text, txtApellido1.Text, txtApellido2.Text, "", "", "", "");
                                if (ret != null)
                                {
                                    ret = ret.Union(ret2).ToArray();
                                }
                                else
                                    ret = ret2;
                            }
                        }

                        // Dynamic LINQ sorts by the property named in the string, for example
                        // nombre, or a column plus desc as built by OrdenarPor. If the person has
                        // no positions, ret is still null and the grid is bound to null.
                        ret = ret?.AsQueryable().OrderBy(OrdenadoPor).ToArray();
                        // Stored before binding so that paging and the Excel export work on
                        // exactly this sorted set.
                        this.Session["ListadoUsuario"] = ret;

                        // Returns to the first page so that a new, possibly shorter result set is
                        // not shown at a page index past its end.
                        if (grdBuscar.PageCount > 0)
                        {
                            grdBuscar.PageIndex = 0;
                        }

                        grdBuscar.DataSource = ret;

                        grdBuscar.DataBind();

                        lblNumRegistros.Text = string.Empty;
                        if (ret != null && ret.Count() > 0)
                        {
                            // For 12 results, the label reads the ResultadoBusqueda text, then
                            // [12, two spaces, the Registros text and ].
                            lblNumRegistros.Text = Resources.Resource.ResultadoBusqueda + " [" + ret.Count().ToString() + "  " + Resources.Resource.Registros + "]";
                        }

                    }
                    else
                    {
                        // si no tenemos ningun valor en la busqueda del buscador retornamos la busqueda a la forma tradicional
                        var tmp = USUARIO.ListarParaBusquedas().AsQueryable().OrderBy(OrdenadoPor).ToList();

                        // The fallback list goes into the same session key as the service results,
                        // so paging and export use whichever source filled the grid.
                        this.Session["ListadoUsuario"] = tmp;

                        grdBuscar.DataSource = tmp;

                        grdBuscar.DataBind();

                        lblNumRegistros.Text = string.Empty;
                        if (tmp.Count > 0)
                        {
                            lblNumRegistros.Text = Resources.Resource.ResultadoBusqueda + " [" + tmp.Count.ToString() + "  " + Resources.Resource.Registros + "]";
                        }
                    }

                    #endregion

                }

            }
            else if(GetSessionObject("PERSONAS_SESION") != null)
            {
                // si tenemos sesion personas, hacemos el filtro sin llamar al servicio
                WsPersona[] pers = (WsPersona[])GetSessionObject("PERSONAS_SESION");

                // Filtering is a case-insensitive substring test on the name and both surnames. An
                // empty box matches everyone, because every string contains the empty string.
                var res = (from R in pers
                           where R.NOMBRE.ToLower().Contains(txtNombre.Text.ToLower()) && R.APELLIDO1.ToLower().Contains(txtApellido1.Text.ToLower()) && R.APELLIDO2.ToLower().Contains(txtApellido2.Text.ToLower()) 
                           select R
                          ).OrderBy(R => R.NOMBRE);

                // The dynamic sort replaces the NOMBRE ordering. Because LINQ ordering is stable,
                // rows that tie on the chosen field stay in name order; sorting on a surname, for
                // example, keeps people who share it ordered by NOMBRE.
                var res2 = res.AsQueryable().OrderBy(OrdenadoPor).ToList();

                grdBuscar.DataSource = res2;
                grdBuscar.DataBind();

                lblNumRegistros.Text = string.Empty;
                if (res2.Count() > 0)
                {
                    lblNumRegistros.Text = Resources.Resource.ResultadoBusqueda + " [" + res2.Count().ToString() + "  " + Resources.Resource.Registros + "]";
                }

                this.Session["ListadoUsuario"] = res2;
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
        StringBuilder r = new StringBuilder();
        StringWriter wri = new StringWriter(r);
        wri.WriteLine("<script>");

        // Closes the parent's modal without sending a person back.
        wri.WriteLine("window.parent.$.modal.close();");

        wri.WriteLine("</script>");

        if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptActualizaTareas"))
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), this.ClientID + "ScriptActualizaTareas", r.ToString(), false);
        }
    }

    /// <summary>
    /// Se pulsa el botón Buscar
    /// </summary>
    /// <param name="sender">Objeto que originó el evento</param>
    /// <param name="e">Parámetros adicionales</param>
    protected void Buscar_Click(object sender, EventArgs e)
    {
        // A new search always starts sorted by nombre, whatever column was sorted before.
        BuscarDatos("nombre");
    }


    /// <summary>
    /// Evento del botón Excel
    /// </summary>
    /// <param name="sender">Objeto que originó el evento</param>
    /// <param name="e">Parámetros adicionales</param>
    protected void Excel_Click(object sender, EventArgs e)
    {
        // The export reads the last result set cached by BuscarDatos. Without a search in this
        // session, there is nothing to export.
        if (GetSessionObject("ListadoUsuario") == null)
        {
            MostrarMensajeError("No se ha encontrado la fuente de datos para exportar a Excel");
            return;
        }

        Session.Add("__dataToExportToExcel__", GetSessionObject("ListadoUsuario"));
        StringBuilder r = new StringBuilder();
        StringWriter wri = new StringWriter(r);
        wri.WriteLine("<script>");
        // Centres the report window. With an available height of 1050 pixels, Top is (1050 - 650)
        // / 2 = 200, and Left is worked out the same way from the 900-pixel width.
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
    /// Toggles the sort direction when the same column header is clicked again, starts any other
    /// column ascending, and then searches again with a string such as a column name followed by
    /// desc.
    /// </summary>
    public void OrdenarPor(object sender, EventArgs e)
    {
        string sOrdenDir = " asc";

        if (GetSessionObject("IsAscending") != null)
        {
            sOrdenDir = GetSessionObject("IsAscending").ToString();
        }

        string sCampoOrdenAnterior = "";
        // With TipoBusqueda in the request, the previous field comes from the list or the standard
        // session key, and that key must already hold a value because ToString is called on it
        // directly.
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

        // Trace: IsAscending is asc and the previous field is nombre. Clicking nombre again gives
        // desc, while clicking another column is set back to asc by the check below.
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

        // The comparison ignores case, so a CommandName of Nombre still matches a stored nombre.
        if (sCampoOrden.ToLower() != sCampoOrdenAnterior.ToLower())
        {
            SetSessionObject("IsAscending", " asc");
            sOrdenDir = " asc";
        }

        string OrdenadoPor = ((LinkButton)sender).CommandName.ToString() + sOrdenDir;
        // Stored so that the next click can tell whether the same column was clicked again.
        SetSessionObject("OrdenadoPorAnterior", sCampoOrden);

        BuscarDatos(OrdenadoPor);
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
                case DataControlRowType.DataRow:
                    // Gives each data row a hand cursor and a hover highlight, which is cleared
                    // again on mouse out.
                    e.Row.Style.Add("cursor", "hand");
                    e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='#DBDDDE'");
                    e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=''");
                    // The index sent here is the row's position within the current page, which
                    // SeleccionRegistro uses to read the row back.
                    e.Row.Attributes.Add("onclick", "FilaSeleccionada(" + e.Row.RowIndex + ");");

                    // obtenemos el apellido1 + "" el apellido2 y lo sumamos al nombre.
                    string apellido1 = ((TextBox)e.Row.FindControl("txtApellido1")).Text;
                    string apellido2 = ((TextBox)e.Row.FindControl("txtApellido2")).Text;

                    TextBox tb = (TextBox)e.Row.FindControl("txtDescripcion");
                    string nombre = tb.Text;

                    // Builds the full name that is shown and later sent to the parent. The spaces
                    // are added unconditionally, so first name N with surnames S1 and an empty
                    // second surname gives N S1 followed by a trailing space.
                    tb.Text = nombre + " " + apellido1 + " " + apellido2;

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
        // Paging rebinds from the session list instead of searching again, so the rows and their
        // order stay as the last search left them. Any row in edit mode is cancelled first.
        grdBuscar.PageIndex = e.NewPageIndex;
        if (grdBuscar.EditIndex != -1)
            grdBuscar.EditIndex = -1;

        grdBuscar.DataSource = this.Session["ListadoUsuario"];
        grdBuscar.DataBind();
    }
    #endregion
}
