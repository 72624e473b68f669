/*
 * Serves the start page of a reservation application. It signs in a user from a posted email and
 * password, fixes the UI language, and fills three grids from RESERVA listing queries keyed on the
 * user's email: grdMisReservas, grdMisSalas and grdMisRecursos. Page_Load runs the login path only
 * while USUARIO_SESION is empty. It then dispatches the __EVENTTARGET_FNC/__EVENTARGUMENT_FNC pair
 * through ExecuteEvent and binds the grids only on the first request. The session carries the
 * shared state: the user, the cached listings that paging reuses, per-grid sort column and
 * direction, and the ID and ID_REPETICION values chosen here before redirecting to Reserva.aspx.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;
using System.Resources;
using System.Linq.Dynamic;
using RALVAVEX.GRSalas.BC;
using System.Collections.Generic;
using System.Linq;
using WSValidacion;
//the using for the namespace  
//which contains Resource.resx  
using Resources;  

public partial class _Default : PageBase
{
    #region "Eventos página"

    /// <summary>
    /// The order matters: language reset, login, culture, event dispatch, then first-load binding.
    /// The grids read USUARIO_SESION, so binding has to come after the login block has stored the
    /// user.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each request starts with no session language, and within this method only the login
        // branch below sets one again.
        Session["IDIOMA"] = null;
        // A pending message stored under MENSAJE_RESERVA is shown once and then removed, so later
        // requests do not repeat it.
        if (GetSessionObject("MENSAJE_RESERVA") != null)
        {
            string mensaje = GetSessionObject("MENSAJE_RESERVA").ToString();
            MostrarAviso(mensaje);           
            HttpContext.Current.Session.Remove("MENSAJE_RESERVA");
        }

        // Runs only while no user is in session. Once ValidarUsuario has stored one, later
        // requests go straight to the cookie read and event dispatch.
        if (GetSessionObject("USUARIO_SESION") == null)
        {
            // Both fields must be present in the posted form. Otherwise the request is sent to
            // Login.aspx.
            if (Request.Form["correo"] != null && Request.Form["passwd"] != null)
            {
                ValidarUsuario(Request.Form["correo"].ToString(), Request.Form["passwd"].ToString());
                // ValidarUsuario can return with USUARIO_SESION still null, for example when the
                // local user has an empty EMAIL. Response.Redirect without a second argument ends
                // the response, so nothing below runs for that request.
                if (GetSessionObject("USUARIO_SESION") == null)
                {
                    Response.Redirect("Login.aspx?error=Usuario no autorizado");
                }
                GetCookies(false);

                // The posted code is accepted only if an IDIOMA built from it has a non-zero
                // ID_IDIOMA. An unknown code is ignored and the configured default below applies.
                if (!string.IsNullOrEmpty(Request.Form["Idioma"]) && Session["IDIOMA"]==null)
                {
                    IDIOMA oIdioma = new IDIOMA(Request.Form["Idioma"]);                   
                    if ( oIdioma.ID_IDIOMA!= 0)
                    {
                        Session["IDIOMA"] = Request.Form["Idioma"];
                        SetCookies();
                    }
                }    

                InitializeCulture();
                // Fallback is the IdiomaPorDefecto app setting, which is also written to the
                // cookie. ToString throws if that setting is missing.
                if (Session["IDIOMA"] == null)
                {
                    Session.Add("IDIOMA", ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString());
                    SetCookies();                   
                }
                // The CultureInfo is built from the session code, so a stored value that is not a
                // valid culture name makes this constructor throw.
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(Session["IDIOMA"].ToString());           
            }
            else
            {
                // No session user and no posted credentials, so the visitor is sent to the login
                // page.
                Response.Redirect("Login.aspx");
            }
        }

        GetCookies(true);
        // The custom hidden fields carry a command name and its argument. The dispatch runs on
        // every request before first-load binding, so approvals and row selections act on the grid
        // rows restored for this postback.
        this.ExecuteEvent(Request["__EVENTTARGET_FNC"], Request["__EVENTARGUMENT_FNC"]);
        // Binding only on the first request keeps the posted checkbox state in the grids across
        // postbacks. Handlers that change data call BuscarDatos themselves.
        if (!Page.IsPostBack)
        {
            this.BuscarDatos();
            this.EstablecerApariencia();
            this.RellenaUsuarios();
        }

        // Set on every request so the caption follows the UI culture chosen above.
        btnNuevo.Text = Resource.NuevaReserva;
    }

    #endregion

    #region "Eventos controles"

    /// <summary>
    /// Clears ID and the stored reservation objects so no earlier selection goes with the user to
    /// Reserva.aspx. RedirectPermanent sends a 301 status and ends the response.
    /// </summary>
    protected void btnNuevo_Click(object sender, EventArgs e)
    {
        SetSessionObject("ID", null);
        SetSessionObject("RESERVA", null);
        SetSessionObject("RESERVA_REPETICION", null);
        Response.RedirectPermanent("~/Reserva.aspx");
    }

    /// <summary>
    /// A null target passes the empty-string check but matches no case, so it falls to default like
    /// any unknown name. The two row-selection commands expect a row index in eventArg.
    /// </summary>
    public void ExecuteEvent(string eventTarget, string eventArg)
    {
        if (eventTarget != string.Empty)
        {
            switch (eventTarget)
            {
                case "AprobarMisReservasSalas":
                    this.AprobarReservas(grdMisSalas);
                    break;

                case "RechazarMisReservasSalas":
                    this.RechazarReservas(grdMisSalas);
                    break;

                case "AprobarMisReservasRecursos":
                    this.AprobarRecursos();
                    break;

                case "filaSeleccionadaMisReservas":
                    string idFilaMisReservas = eventArg;
                    this.SeleccionRegistroMisReservas(idFilaMisReservas);
                    break;

                case "filaSeleccionadaMisSalas":
                    string idFilaMisSalas = eventArg;
                    this.SeleccionRegistroMisSalas(idFilaMisSalas);
                    break;

                // The series dialog's choice can arrive here or through btnAceptar_Click. Both end
                // in SeleccionarAbrirReserva.
                case "AbrirReserva":

                    this.SeleccionarAbrirReserva();

                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Approves every checked row of grd by reading the hidden reservation and repetition ids from
    /// the row's text controls. Rows with either id empty are skipped silently. The grids are
    /// reloaded only when at least one repetition was accepted.
    /// </summary>
    private void AprobarReservas(GridView grd)
    {
        bool registrosTratados = false;
        try
        {
            string idReserva;
            string idRepeticion;
            foreach (GridViewRow gr in grd.Rows)
            {
                // Each row must contain chkSeleccionar, txtReserva and txtRepeticion. FindControl
                // returns null for a missing one, and reading Checked or Text on it throws.
                if (((CheckBox)gr.FindControl("chkSeleccionar")).Checked)
                {
                    idReserva = ((Includes_Controles_RalsaraTexto)gr.FindControl("txtReserva")).Text;
                    idRepeticion = ((Includes_Controles_RalsaraTexto)gr.FindControl("txtRepeticion")).Text;
                    if (idReserva != string.Empty && idRepeticion != string.Empty)
                    {
                        // Int32.Parse throws FormatException for non-numeric id text. The catch
                        // below turns that into a plain Exception with the same message.
                        RESERVA oReserva = new RESERVA(Int32.Parse(idReserva));
                        if (oReserva != null)
                        {
                            // When ObtenerRepeticion returns null for this id, the row is not
                            // counted as handled.
                            RESERVA_REPETICION oRepeticion = oReserva.ObtenerRepeticion(Int32.Parse(idRepeticion));
                            if (oRepeticion != null)
                            {
                                oReserva.AceptaReserva(oRepeticion);
                                registrosTratados = true;
                            }                               
                        }
                    }
                }
            }

            // Reloading before the message refreshes the grids and the counts in the tab labels.
            if (registrosTratados)
            {
                this.BuscarDatos();

                MostrarAviso(Resources.Resource.ReservasAprobadas);
            }
            else
            {
                MostrarAviso(Resources.Resource.DebeSeleccionarAlgunRegistro);
            }
        }
        catch (Exception ex)
        {
            // Only the message is kept; the original exception type and stack trace are not passed
            // on. The other handlers in this page rethrow the same way.
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Same flow as AprobarReservas, with the same id and skip rules. It calls CancelaReserva on
    /// each checked repetition and reports ReservasCanceladas.
    /// </summary>
    private void RechazarReservas(GridView grd)
    {
        bool registrosTratados = false;
        try
        {
            string idReserva;
            string idRepeticion;
            foreach (GridViewRow gr in grd.Rows)
            {
                if (((CheckBox)gr.FindControl("chkSeleccionar")).Checked)
                {
                    idReserva = ((Includes_Controles_RalsaraTexto)gr.FindControl("txtReserva")).Text;
                    idRepeticion = ((Includes_Controles_RalsaraTexto)gr.FindControl("txtRepeticion")).Text;
                    if (idReserva != string.Empty && idRepeticion != string.Empty)
                    {
                        RESERVA oReserva = new RESERVA(Int32.Parse(idReserva));
                        if (oReserva != null)
                        {
                            RESERVA_REPETICION oRepeticion = oReserva.ObtenerRepeticion(Int32.Parse(idRepeticion));
                            if (oRepeticion != null)
                            {
                                oReserva.CancelaReserva(oRepeticion);
                                registrosTratados = true;
                            }                                
                        }
                    }
                }
            }

            if (registrosTratados)
            {
                this.BuscarDatos();

                MostrarAviso(Resources.Resource.ReservasCanceladas);
            }
            else
            {
                MostrarAviso(Resources.Resource.DebeSeleccionarAlgunRegistro);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Works on grdMisRecursos only and needs a third id, txtIdTipoRecurso. Unlike the two room
    /// handlers, it shows no message when nothing was selected.
    /// </summary>
    private void AprobarRecursos()
    {
        bool registrosTratados = false;
        try
        {
            string idReserva;
            string idRepeticion;
            string idTipoRecurso;
            foreach (GridViewRow gr in grdMisRecursos.Rows)
            {
                if (((CheckBox)gr.FindControl("chkSeleccionar")).Checked)
                {
                    idReserva = ((Includes_Controles_RalsaraTexto)gr.FindControl("txtReserva")).Text;
                    idRepeticion = ((Includes_Controles_RalsaraTexto)gr.FindControl("txtRepeticion")).Text;
                    idTipoRecurso = ((Includes_Controles_RalsaraTexto)gr.FindControl("txtIdTipoRecurso")).Text;
                    if (idReserva != string.Empty && idRepeticion != string.Empty && idTipoRecurso != string.Empty)
                    {
                        RESERVA oReserva = new RESERVA(Int32.Parse(idReserva));
                        if (oReserva != null)
                        {
                            // The pair of repetition id and resource type id picks one
                            // RESERVA_REPETICION_TIPO_RECURSO, and GestionaRecurso acts on that
                            // entry.
                            RESERVA_REPETICION_TIPO_RECURSO oRepeticionTipoRecurso = oReserva.ObtenerRepeticionTipoRecurso(Int32.Parse(idRepeticion), Int32.Parse(idTipoRecurso));
                            if (oRepeticionTipoRecurso != null)
                            {
                                oReserva.GestionaRecurso(oRepeticionTipoRecurso);
                                registrosTratados = true;
                            }                                
                        }
                    }
                }
            }

            if (registrosTratados)
            {
                this.BuscarDatos();

                // Uses the same confirmation text as room approval.
                MostrarAviso(Resources.Resource.ReservasAprobadas);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Header rows get the sort marker. Data rows get hover colours, a click handler carrying the
    /// row index, and display conversions of date, times, country and state.
    /// </summary>
    protected void grdMisReservas_RowDataBound(Object sender, GridViewRowEventArgs e)
    {
        try
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    // Sort state comes from OrdenadoPorAnterior and IsAscending, both written by
                    // OrdenarPor. That is why IsAscending can be read below without a null check
                    // once a column is recorded.
                    if (GetSessionObject("OrdenadoPorAnterior") != null && GetSessionObject("OrdenadoPorAnterior").ToString() != string.Empty)
                    {
                        for (int i = 0; i <= e.Row.Cells.Count - 1; i++)
                        {
                            // The cast is unchecked, so every header cell must hold a LinkButton
                            // at Controls[1]; the other two grids check the type first. Contains
                            // is a substring test: with "Fecha" recorded, a CommandName
                            // "FechaAlta" is also marked.
                            string strOr = ((LinkButton)e.Row.Cells[i].Controls[1]).CommandName;
                            if (strOr.Contains(GetSessionObject("OrdenadoPorAnterior").ToString()))
                            {
                                // Direction is stored with a leading space (" asc" or " desc"),
                                // hence the Trim before comparing.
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
                    {
                        // Row-level click gives the whole row, including any check cell, the
                        // FilaSeleccionadaMisReservas handler with this page-relative index.
                        e.Row.Style.Add("cursor", "hand");
                        // Se añade el color de fondo que se aplicará mediante CSS al evento onMouseOver (el puntero del mouse encima de la fila)
                        e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='#DBDDDE'");
                        // Se añade el color de fondo original al evento onMouseOut, o sea para cuando el puntero del mouse está fuera de la fila
                        e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=''");
                        // Se añade la función javascript y los parámetros que llevará cuando se de el evento onclick que es la selección de la fila
                        //(el parámetro e.Row.RowIndex sirve para enviar a la funcion el indice de la fila seleccionada 
                        e.Row.Attributes.Add("onclick", "FilaSeleccionadaMisReservas(" + e.Row.RowIndex.ToString() + ");");

                        // The bound text is parsed with the current culture and rewritten as a
                        // short date in both Text and ToolTip. Text that is not a date throws.
                        string fecha = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtFecha")).Text;
                        if (fecha != string.Empty)
                        {
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtFecha")).Text = DateTime.Parse(fecha).ToShortDateString();
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtFecha")).ToolTip = DateTime.Parse(fecha).ToShortDateString();
                        }

                        // Example: "09:30:00" gives Hours 9 and Minutes 30, so the cell shows
                        // "09:30". Seconds are dropped, and text that TimeSpan cannot parse
                        // throws.
                        string horainicio = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraInicio")).Text;
                        if (horainicio != string.Empty)
                        {
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraInicio")).Text = TimeSpan.Parse(horainicio).Hours.ToString("00") + ":" + TimeSpan.Parse(horainicio).Minutes.ToString("00");
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraInicio")).ToolTip = TimeSpan.Parse(horainicio).Hours.ToString("00") + ":" + TimeSpan.Parse(horainicio).Minutes.ToString("00");
                        }

                        string horafin = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraFin")).Text;
                        if (horafin != string.Empty)
                        {
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraFin")).Text = TimeSpan.Parse(horafin).Hours.ToString("00") + ":" + TimeSpan.Parse(horafin).Minutes.ToString("00");
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraFin")).ToolTip = TimeSpan.Parse(horafin).Hours.ToString("00") + ":" + TimeSpan.Parse(horafin).Minutes.ToString("00");
                        }

                        // The country id is resolved against the WsPais array cached in
                        // PAISES_SESION at login. Without a match, txtDescPais keeps its bound
                        // text.
                        string idPais = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtIdPais")).Text;
                        if (idPais != string.Empty && GetSessionObject("PAISES_SESION") != null)
                        {
                            var paises = (RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPais[])GetSessionObject("PAISES_SESION");
                            if (paises != null && paises.Count() > 0)
                            {
                                // Int32.Parse runs inside the lambda, once per country, so a
                                // non-numeric id throws on the first element compared.
                                var pais = paises.Where(r => r.ID_PAIS == Int32.Parse(idPais)).FirstOrDefault();
                                if (pais != null)
                                {
                                    ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtDescPais")).Text = pais.DESC_PAIS;
                                    ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtDescPais")).ToolTip = pais.DESC_PAIS;
                                }
                            }
                        }


                        string estado = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtEstado")).Text;
                        string responsable = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtResponsableSala")).Text;
                        if (estado != string.Empty)
                        {
                            // State codes are single letters compared case-insensitively: p shows
                            // Pendiente, a shows Aceptado, c shows Cancelado. Any other value
                            // keeps its raw text, and an empty value stays empty.
                            switch (estado.ToLower())
                            {
                                case "p":
                                    ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtEstado")).Text = Resources.Resource.Pendiente;
                                    ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtEstado")).ToolTip = Resources.Resource.Pendiente;
                                    break;
                                case "a":
                                    ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtEstado")).Text = Resources.Resource.Aceptado;
                                    ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtEstado")).ToolTip = Resources.Resource.Aceptado;
                                    break;
                                case "c":
                                    ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtEstado")).Text = Resources.Resource.Cancelado;
                                    ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtEstado")).ToolTip = Resources.Resource.Cancelado;
                                    break;

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtEstado")).Text = string.Empty;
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
    /// Paging rebinds from the listing cached in session, not a fresh query, so the last sort order
    /// is kept. Clearing EditIndex leaves edit mode before the page changes.
    /// </summary>
    protected void grdMisReservas_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        grdMisReservas.PageIndex = e.NewPageIndex;
        if (grdMisReservas.EditIndex != -1)
        {
            grdMisReservas.EditIndex = -1;
        }

        grdMisReservas.DataSource = Session["ListadoMisReservas"];
        grdMisReservas.DataBind();
    }

    /// <summary>
    /// Sort handler for grdMisReservas headers. Direction toggles on every click: with IsAscending
    /// unset, ascendente starts as " asc" and becomes " desc", so the first click sorts descending
    /// and the next one ascending.
    /// </summary>
    public void OrdenarPor(Object sender, EventArgs e)
    {
        string ascendente = " asc";
        if (GetSessionObject("IsAscending") != null)
        {
            ascendente = GetSessionObject("IsAscending").ToString();
        }

        string strOrdenado = "";
        // When TipoBusqueda is present, the chosen session key is read with ToString and no null
        // check, so it must already exist. strOrdenado is used only in the comparison further
        // down.
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                strOrdenado = GetSessionObject("OrdenadoPorAnteriorLista").ToString();
            }
            else
            {
                strOrdenado = GetSessionObject("OrdenadoPorAnterior").ToString();
            }
        }
        else if (GetSessionObject("OrdenadoPorAnterior") != null)
        {
            strOrdenado = GetSessionObject("OrdenadoPorAnterior").ToString();
        }

        // The clicked LinkButton's CommandName is the column expression, for example "Fecha".
        string nuevoOrdenado = ((LinkButton)sender).CommandName.ToString();

        if (ascendente.StartsWith(" desc"))
        {
            SetSessionObject("IsAscending", " asc");
            ascendente = " asc";
        }
        else
        {
            SetSessionObject("IsAscending", " desc");
            ascendente = " desc";
        }

        // On a column change, IsAscending is written again with the value just stored. A newly
        // chosen column therefore keeps the toggled direction rather than starting over.
        if (nuevoOrdenado.ToLower() != strOrdenado.ToLower())
        {
            SetSessionObject("IsAscending", ascendente);
        }

        SetSessionObject("OrdenadoPorAnterior", nuevoOrdenado);

        // Example: "Fecha" plus " desc" gives "Fecha desc". That string is handed to
        // Listar_MisReservas, and only grdMisReservas is reloaded.
        string ordenadoPor = ((LinkButton)sender).CommandName.ToString() + ascendente;

        BuscarMisReservas(ordenadoPor);
    }

    /// <summary>
    /// idFila is a row index within the current page of grdMisReservas, as written into the row's
    /// onclick. A non-numeric value throws FormatException, and an out-of-range index throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private void SeleccionRegistroMisReservas(string idFila)
    {
        string idReserva = ((Includes_Controles_RalsaraTexto)grdMisReservas.Rows[Int32.Parse(idFila)].FindControl("txtReserva")).Text;
        string idRepeticion = ((Includes_Controles_RalsaraTexto)grdMisReservas.Rows[Int32.Parse(idFila)].FindControl("txtRepeticion")).Text;
        this.SeleccionRegistro(idReserva, idRepeticion);
    }

    private void SeleccionRegistroMisSalas(string idFila)
    {
        string idReserva = ((Includes_Controles_RalsaraTexto)grdMisSalas.Rows[Int32.Parse(idFila)].FindControl("txtReserva")).Text;
        string idRepeticion = ((Includes_Controles_RalsaraTexto)grdMisSalas.Rows[Int32.Parse(idFila)].FindControl("txtRepeticion")).Text;
        this.SeleccionRegistro(idReserva, idRepeticion);
    }

    /// <summary>
    /// Stores the chosen ids in session, then decides whether to ask about the series. If
    /// REPETICIONES is above 1, the dialog is shown. If it is exactly 1 or less, ID_REPETICION is
    /// cleared and the reservation opens. If it has no value, the reservation opens with
    /// ID_REPETICION kept. Empty ids do nothing.
    /// </summary>
    private void SeleccionRegistro(string idReserva, string idRepeticion)
    {
        try
        {
            if (idReserva != string.Empty && idRepeticion != string.Empty)
            {
                SetSessionObject("ID", idReserva);
                SetSessionObject("ID_REPETICION", idRepeticion);
                RESERVA oReserva = new RESERVA(Int32.Parse(idReserva));
                if (oReserva.REPETICIONES.HasValue)
                {
                    if (oReserva.REPETICIONES.Value > 1)
                    {
                        // The main panel is hidden while the dialog asks. btnAceptar_Click or the
                        // AbrirReserva command continues, and btnCancelar_Click restores the page.
                        paginaPrincipal.Visible = false;
                        divAbrirSerie.Visible = true;
                    }
                    else
                    {
                        SetSessionObject("ID_REPETICION", null);
                        this.AbrirReserva(); 
                    }
                }
                else
                {
                    this.AbrirReserva(); 
                }
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }
    /// <summary>
    /// Redirect with endResponse false does not stop the request. The rest of the page lifecycle
    /// and any code after the call in callers still run.
    /// </summary>
    private void AbrirReserva()
    {
        try
        {
            Response.Redirect("Reserva.aspx", false); 
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Value "1" clears ID_REPETICION so the whole series opens. Any other value, including an
    /// empty one when nothing is selected, keeps the repetition stored by SeleccionRegistro.
    /// </summary>
    private void SeleccionarAbrirReserva()
    {
        try
        {
         
            string opcionAbrirReserva = rdbAbrirReserva.SelectedValue;
            switch (opcionAbrirReserva)
            {
                case "1": // toda la serie
                    SetSessionObject("ID_REPETICION", null);
                    break;
                default:
                    break;
            }
      
            this.AbrirReserva(); 
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    protected void btnAceptar_Click(object sender, EventArgs e)
    {
        try
        {
            this.SeleccionarAbrirReserva(); 
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Closes the dialog without opening anything and reloads all three grids. ID and ID_REPETICION
    /// stay in session.
    /// </summary>
    protected void btnCancelar_Click(object sender, EventArgs e)
    {
        try
        {
            paginaPrincipal.Visible = true;
            divAbrirSerie.Visible = false;
            this.BuscarDatos(); 
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }
    #endregion

    #region "Métodos privados"

    /// <summary>
    /// Must run after BuscarDatos, because it reads the tab visibility the Buscar methods set.
    /// BuscarMisReservas never hides liMisReservas, so when that list is empty its visibility comes
    /// from the markup.
    /// </summary>
    private void EstablecerApariencia()
    {
        if (!liMisReservas.Visible && !liMisSalas.Visible && !liMisRecursos.Visible)
        {
            divMensajeSinDatos.Visible = true;
        }
        else
        {
            divMensajeSinDatos.Visible = false;
        }
    }

    /// <summary>
    /// Checks the credentials with the Validacion service, then builds session state: the user, the
    /// language menu and master data through ValidarRALVAVEXMaster. A reply starting with "err"
    /// leads to Server.Transfer to Login.aspx with the service text. Any exception is logged and
    /// redirects to Login.aspx.
    /// </summary>
    private void ValidarUsuario(string Email, string Password)
    {

        // These reads sit outside the try block, so a missing setting throws a
        // NullReferenceException that is neither logged nor redirected.
        string sAplicacionNombre = ConfigurationManager.AppSettings["AplicacionNombre"].ToString();
        string sAplicacionCodigo = ConfigurationManager.AppSettings["AplicacionCodigo"].ToString();
        string sAplicacionNumero = ConfigurationManager.AppSettings["AplicacionNumero"].ToString();

        string Respuesta = string.Empty;
        bool send = false;

        try
        {
            
            Validacion service = new Validacion();
            Respuesta = service.Validar(sAplicacionNombre,Email, Password, Request.Url.AbsoluteUri.ToString(), "0");

            // The flag is acted on after the try block, so the ThreadAbortException that
            // Server.Transfer raises is not caught and logged as an error.
            if (Respuesta.StartsWith("err"))
            {
                send = true;
            }
            else
            {
                USUARIO USUARIO = new USUARIO(Email);

                if (USUARIO == null)
                {
                    Session.Add("USUARIO_SESION", null);
                }
                else
                {
                    // The user is stored only with a non-empty EMAIL. Otherwise the key holds null
                    // and Page_Load redirects with "Usuario no autorizado".
                    if (USUARIO.EMAIL != null && USUARIO.EMAIL != string.Empty)
                    {
                        Session.Add("USUARIO_SESION", USUARIO);
                    }
                    else
                    {
                        Session.Add("USUARIO_SESION", null);
                    }
                }
                // The language list is cached under MENU_IDIOMA for the rest of the session.
                List<IDIOMA> loIdioma = IDIOMA.Lista();               
                Session.Add("MENU_IDIOMA", loIdioma);           
               
                ValidarRALVAVEXMaster(false, sAplicacionCodigo, sAplicacionNombre, Request.Url.AbsoluteUri);

                // A missing PAISES_SESION is taken as failure to load master data. Session.Abandon
                // takes effect only at the end of the request, so ID_TOKEN can still be read for
                // the message. The redirect with false lets execution continue, so the login log
                // entry below is still written.
                if (GetSessionObject("PAISES_SESION") == null)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), this.ClientID + "ERRORMAESTROS", "<script>alert('Error al acceder a maestros: " + GetSessionObject("ID_TOKEN") + "')</script>", false);
                    Session.Abandon();
                    Response.Redirect("Login.aspx?error=Error al acceder a maestros: " + GetSessionObject("ID_TOKEN"), false);
                }

                //insertamos en la tabla de log del access
                new Ralsara.LOG.LogEntry(Ralsara.LOG.LogType.Debug, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, USUARIO.EMAIL, "Login " + USUARIO.EMAIL);

            }

        }
        catch (Exception ex)
        {
            // Errors are logged with an empty user. Redirect with true ends the request here.
            new Ralsara.LOG.LogEntry(Ralsara.LOG.LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, "", ex.Message);
            Response.Redirect("Login.aspx", true);

        }

        if (send)
        {
            // Substring drops the first four characters of the reply, for example "err:abc" gives
            // "abc". A reply shorter than four characters, such as "err", makes Substring throw
            // ArgumentOutOfRangeException.
            Server.Transfer("Login.aspx?error=Error al acceder: " + Respuesta.Substring(4, Respuesta.Length-4), false);
        }


    }
    /// <summary>
    /// Loads all three grids sorted by "Fecha" with no direction suffix. Each Buscar method also
    /// sets its tab visibility, which EstablecerApariencia then reads.
    /// </summary>
    private void BuscarDatos()
    {
        this.BuscarMisReservas("Fecha");
        this.BuscarMisSalasReservas("Fecha");
        this.BuscarMisRecursos("Fecha");
    }

    /// <summary>
    /// Builds PERSONAS_SESION once per session. It finds the signed-in user in the master service
    /// by name parts, then gathers the people of every company in that person's PERSONA_PUESTO
    /// entries. Nothing is stored without a user or a token, so a later first load tries again.
    /// </summary>
    private void RellenaUsuarios()
    {
        try
        {
            USUARIO USUARIO = (USUARIO)GetSessionObject("USUARIO_SESION");
            if (USUARIO != null)
            {
                if (GetSessionObject("PERSONAS_SESION") == null)
                {
                    string idToken = GetSessionObject("ID_TOKEN_SESION") != null ? GetSessionObject("ID_TOKEN_SESION").ToString() : string.Empty;
                    string idEmpresaActual = "34"; // PORTADA POR DEFECTO
                    if (idToken != string.Empty)
                    {
                        RALVAVEX.GRSalas.BC.WSRalvavexBuscador.ServiceRalvavexMasterBD obj = new RALVAVEX.GRSalas.BC.WSRalvavexBuscador.ServiceRalvavexMasterBD();

                        RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPersona[] personasEmpresaActual = obj.Persona_Lista(idToken, string.Empty, USUARIO.NOMBRE, USUARIO.APELLIDO1, USUARIO.APELLIDO2, string.Empty, string.Empty, string.Empty, string.Empty);
                        if (personasEmpresaActual != null)
                        {
                            // Only the first result of the name search is used. When several
                            // people share the name, the first one returned decides the companies.
                            var persona = personasEmpresaActual.FirstOrDefault();
                            RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPersona[] personas = null;
                            if (persona != null)
                            {
                                // For each puesto, idEmpresaActual becomes that company's id and
                                // its people are merged with Union, which drops duplicates by the
                                // element type's equality. Example: posts in companies 5 and 7
                                // yield one array holding the people of both.
                                foreach (var puesto in persona.PERSONA_PUESTO)
                                {
                                    idEmpresaActual = puesto.ID_EMPRESA.ToString();
                                    var personasEmp = obj.Persona_Lista(idToken, idEmpresaActual, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                                    if (personas != null)
                                    {
                                        personas = personas.Union(personasEmp).ToArray();
                                    }
                                    else
                                    {
                                        personas = personasEmp;
                                    }
                                }
                            }
                            // An empty array is stored as null, the same as no person or no posts,
                            // so PERSONAS_SESION holds either a non-empty array or null.
                            if (personas != null)
                            {
                                if (personas.Count() > 0)
                                {
                                    Session.Add("PERSONAS_SESION", personas);
                                }
                                else
                                {
                                    Session.Add("PERSONAS_SESION", null);
                                }
                            }
                            else
                            {
                                Session.Add("PERSONAS_SESION", null);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Needs USUARIO_SESION to be set, which Page_Load ensures before binding. ordenadoPor is a
    /// column name with an optional direction, such as "Fecha" or "Fecha desc". The listing is
    /// cached under ListadoMisReservas for paging.
    /// </summary>
    private void BuscarMisReservas(string ordenadoPor)
    {
        USUARIO USUARIO = (USUARIO)GetSessionObject("USUARIO_SESION");

        IQueryable reservas = RESERVA.Listar_MisReservas(USUARIO.EMAIL, ordenadoPor);
        Session["ListadoMisReservas"] = reservas;
        grdMisReservas.DataSource = reservas;
        grdMisReservas.DataBind();
        if (reservas.Count() > 0)
        {
            liMisReservas.Visible = true;
            // Example: three rows give the MisReservas text followed by " (3)". When empty, only
            // the count is dropped and the tab is not hidden.
            litInfoMisReservas.Text = Resources.Resource.MisReservas + " (" + reservas.Count().ToString() + ")";
            liMisReservas.Focus();
        }
        else
        {
            litInfoMisReservas.Text = Resources.Resource.MisReservas;
        }
    }

    /// <summary>
    /// Same pattern for grdMisSalas, cached under ListadoMisSalas. An empty result hides the panel,
    /// tab and both buttons. A non-empty one shows the tab and buttons but does not set
    /// divMisSalas.
    /// </summary>
    private void BuscarMisSalasReservas(string ordenadoPor)
    {
        USUARIO USUARIO = (USUARIO)GetSessionObject("USUARIO_SESION");

        IQueryable reservas = RESERVA.Listar_ReservasSalaResponsable(USUARIO.EMAIL, ordenadoPor);
        Session["ListadoMisSalas"] = reservas;
        grdMisSalas.DataSource = reservas;
        grdMisSalas.DataBind();
        if (reservas.Count() > 0)
        {
            liMisSalas.Visible = true;
            litInfoMisSalas.Text = Resources.Resource.MisReservasSalas + " (" + reservas.Count().ToString() + ")";
            btnAprobarMisSalas.Visible = true;
            btnRechazarMisSalas.Visible = true;
         
        }
        else
        {
            divMisSalas.Visible = false;
            liMisSalas.Visible = false;
            btnAprobarMisSalas.Visible = false;
            btnRechazarMisSalas.Visible = false;
        }
    }

    /// <summary>
    /// Same formatting as grdMisReservas, using the Salas sort keys. In the header, cells whose
    /// Controls[1] is not a LinkButton are skipped, and data rows get no state text mapping.
    /// </summary>
    protected void grdMisSalas_RowDataBound(Object sender, GridViewRowEventArgs e)
    {
        try
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    if (GetSessionObject("OrdenadoPorAnteriorSalas") != null && GetSessionObject("OrdenadoPorAnteriorSalas").ToString() != string.Empty)
                    {
                        for (int i = 0; i <= e.Row.Cells.Count - 1; i++)
                        {
                            Control control = e.Row.Cells[i].Controls[1];
                            if (control.GetType() == typeof(LinkButton))
                            {
                                string strOr = ((LinkButton)control).CommandName;
                                if (strOr.Contains(GetSessionObject("OrdenadoPorAnteriorSalas").ToString()))
                                {
                                    if (GetSessionObject("IsAscendingSalas").ToString().Trim().ToLower() == "asc")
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
                    }
                    break;

                case DataControlRowType.DataRow:
                    {
                        e.Row.Style.Add("cursor", "hand");
                        // Se añade el color de fondo que se aplicará mediante CSS al evento onMouseOver (el puntero del mouse encima de la fila)
                        e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='#DBDDDE'");
                        // Se añade el color de fondo original al evento onMouseOut, o sea para cuando el puntero del mouse está fuera de la fila
                        e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=''");
                        // Se añade la función javascript y los parámetros que llevará cuando se de el evento onclick que es la selección de la fila
                        //(el parámetro e.Row.RowIndex sirve para enviar a la funcion el indice de la fila seleccionada 
                        for (int j = 0; j < e.Row.Cells.Count - 1; j++)
                        {
                            // The loop stops before the last cell, so a click there does not
                            // select the row. With 6 cells, cells 0 to 4 get the handler.
                            e.Row.Cells[j].Attributes.Add("onclick", "FilaSeleccionadaMisSalas(" + e.Row.RowIndex.ToString() + ");");
                        }


                        // Only Text gets the short date here; the ToolTip is left as bound.
                        string fecha = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtFecha")).Text;
                        if (fecha != string.Empty)
                        {
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtFecha")).Text = DateTime.Parse(fecha).ToShortDateString();
                        }

                        string horainicio = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraInicio")).Text;
                        if (horainicio != string.Empty)
                        {
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraInicio")).Text = TimeSpan.Parse(horainicio).Hours.ToString("00") + ":" + TimeSpan.Parse(horainicio).Minutes.ToString("00");
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraInicio")).ToolTip = TimeSpan.Parse(horainicio).Hours.ToString("00") + ":" + TimeSpan.Parse(horainicio).Minutes.ToString("00");
                        }

                        string horafin = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraFin")).Text;
                        if (horafin != string.Empty)
                        {
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraFin")).Text = TimeSpan.Parse(horafin).Hours.ToString("00") + ":" + TimeSpan.Parse(horafin).Minutes.ToString("00");
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraFin")).ToolTip = TimeSpan.Parse(horafin).Hours.ToString("00") + ":" + TimeSpan.Parse(horafin).Minutes.ToString("00");
                        }

                        string idPais = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtIdPais")).Text;
                        if (idPais != string.Empty && GetSessionObject("PAISES_SESION") != null)
                        {
                            var paises = (RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPais[])GetSessionObject("PAISES_SESION");
                            if (paises != null && paises.Count() > 0)
                            {
                                var pais = paises.Where(r => r.ID_PAIS == Int32.Parse(idPais)).FirstOrDefault();
                                if (pais != null)
                                {
                                    ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtDescPais")).Text = pais.DESC_PAIS;
                                    ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtDescPais")).ToolTip = pais.DESC_PAIS;
                                }
                            }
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
    /// Rebinds from the cached ListadoMisSalas, keeping the last sort, and leaves edit mode first.
    /// </summary>
    protected void grdMisSalas_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        grdMisSalas.PageIndex = e.NewPageIndex;
        if (grdMisSalas.EditIndex != -1)
        {
            grdMisSalas.EditIndex = -1;
        }

        grdMisSalas.DataSource = Session["ListadoMisSalas"];
        grdMisSalas.DataBind();
    }

    /// <summary>
    /// Same toggle rules as OrdenarPor, using IsAscendingSalas and OrdenadoPorAnteriorSalas. Only
    /// grdMisSalas is reloaded, and writing the column after building ordenadoPor does not change
    /// the result.
    /// </summary>
    public void MisSalasOrdenarPor(Object sender, EventArgs e)
    {
        string ascendente = " asc";
        if (GetSessionObject("IsAscendingSalas") != null)
        {
            ascendente = GetSessionObject("IsAscendingSalas").ToString();
        }

        string strOrdenado = "";
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                strOrdenado = GetSessionObject("OrdenadoPorAnteriorListaSalas").ToString();
            }
            else
            {
                strOrdenado = GetSessionObject("OrdenadoPorAnteriorSalas").ToString();
            }
        }
        else if (GetSessionObject("OrdenadoPorAnteriorSalas") != null)
        {
            strOrdenado = GetSessionObject("OrdenadoPorAnteriorSalas").ToString();
        }

        string nuevoOrdenado = ((LinkButton)sender).CommandName.ToString();

        if (ascendente.StartsWith(" desc"))
        {
            SetSessionObject("IsAscendingSalas", " asc");
            ascendente = " asc";
        }
        else
        {
            SetSessionObject("IsAscendingSalas", " desc");
            ascendente = " desc";
        }

        if (nuevoOrdenado.ToLower() != strOrdenado.ToLower())
        {
            SetSessionObject("IsAscendingSalas", ascendente);
        }

        string ordenadoPor = ((LinkButton)sender).CommandName.ToString() + ascendente;
        SetSessionObject("OrdenadoPorAnteriorSalas", nuevoOrdenado);
        this.BuscarMisSalasReservas(ordenadoPor);
    }

    /// <summary>
    /// Session.Add replaces any earlier value, the same as the indexer used by the other two lists.
    /// An empty result hides the panel, tab and approve button.
    /// </summary>
    private void BuscarMisRecursos(string ordenadoPor)
    {
        USUARIO USUARIO = (USUARIO)GetSessionObject("USUARIO_SESION");

        IQueryable reservas = RESERVA.Listar_ReservasSalaRecursosResponsable(USUARIO.EMAIL, ordenadoPor);
        Session.Add("ListadoMisRecursos", reservas);
        grdMisRecursos.DataSource = reservas;
        grdMisRecursos.DataBind();
        if (reservas.Count() > 0)
        {
            liMisRecursos.Visible = true;
            litInfoMisRecursos.Text = Resources.Resource.MisReservasRecursos + " (" + reservas.Count().ToString() + ")";
            btnAprobarMisRecursos.Visible = true;
        }
        else
        {
            divMisRecursos.Visible = false;
            liMisRecursos.Visible = false;
            btnAprobarMisRecursos.Visible = false;
        }
    }

    /// <summary>
    /// Only the header sort marker and the date and time formatting are applied. No hover or click
    /// handler is added, so rows here are not opened by clicking.
    /// </summary>
    protected void grdMisRecursos_RowDataBound(Object sender, GridViewRowEventArgs e)
    {
        try
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    if (GetSessionObject("OrdenadoPorAnteriorRecursos") != null && GetSessionObject("OrdenadoPorAnteriorRecursos").ToString() != string.Empty)
                    {
                        for (int i = 0; i <= e.Row.Cells.Count - 1; i++)
                        {
                            Control control = e.Row.Cells[i].Controls[1];
                            if (control.GetType() == typeof(LinkButton))
                            {
                                string strOr = ((LinkButton)control).CommandName;
                                if (strOr.Contains(GetSessionObject("OrdenadoPorAnteriorRecursos").ToString()))
                                {
                                    if (GetSessionObject("IsAscendingRecursos").ToString().Trim().ToLower() == "asc")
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
                    }
                    break;

                case DataControlRowType.DataRow:
                    {
                        string fecha = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtFecha")).Text;
                        if (fecha != string.Empty)
                        {
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtFecha")).Text = DateTime.Parse(fecha).ToShortDateString();
                        }

                        string horainicio = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraInicio")).Text;
                        if (horainicio != string.Empty)
                        {
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraInicio")).Text = TimeSpan.Parse(horainicio).Hours.ToString("00") + ":" + TimeSpan.Parse(horainicio).Minutes.ToString("00");
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraInicio")).ToolTip = TimeSpan.Parse(horainicio).Hours.ToString("00") + ":" + TimeSpan.Parse(horainicio).Minutes.ToString("00");
                        }

                        string horafin = ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraFin")).Text;
                        if (horafin != string.Empty)
                        {
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraFin")).Text = TimeSpan.Parse(horafin).Hours.ToString("00") + ":" + TimeSpan.Parse(horafin).Minutes.ToString("00");
                            ((Includes_Controles_RalsaraTexto)e.Row.FindControl("txtHoraFin")).ToolTip = TimeSpan.Parse(horafin).Hours.ToString("00") + ":" + TimeSpan.Parse(horafin).Minutes.ToString("00");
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
    /// Rebinds from the cached ListadoMisRecursos, keeping the last sort, and leaves edit mode
    /// first.
    /// </summary>
    protected void grdMisRecursos_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        grdMisRecursos.PageIndex = e.NewPageIndex;
        if (grdMisRecursos.EditIndex != -1)
        {
            grdMisRecursos.EditIndex = -1;
        }

        grdMisRecursos.DataSource = Session["ListadoMisRecursos"];
        grdMisRecursos.DataBind();
    }

    /// <summary>
    /// Same toggle rules as OrdenarPor, using the Recursos session keys. Only grdMisRecursos is
    /// reloaded.
    /// </summary>
    public void MisRecursosOrdenarPor(Object sender, EventArgs e)
    {
        string ascendente = " asc";
        if (GetSessionObject("IsAscendingRecursos") != null)
        {
            ascendente = GetSessionObject("IsAscendingRecursos").ToString();
        }

        string strOrdenado = "";
        if (Request.Params["TipoBusqueda"] != null)
        {
            if (Request.Params["TipoBusqueda"].ToString() == "lista")
            {
                strOrdenado = GetSessionObject("OrdenadoPorAnteriorListaRecursos").ToString();
            }
            else
            {
                strOrdenado = GetSessionObject("OrdenadoPorAnteriorRecursos").ToString();
            }
        }
        else if (GetSessionObject("OrdenadoPorAnteriorRecursos") != null)
        {
            strOrdenado = GetSessionObject("OrdenadoPorAnteriorRecursos").ToString();
        }

        string nuevoOrdenado = ((LinkButton)sender).CommandName.ToString();

        if (ascendente.StartsWith(" desc"))
        {
            SetSessionObject("IsAscendingRecursos", " asc");
            ascendente = " asc";
        }
        else
        {
            SetSessionObject("IsAscendingRecursos", " desc");
            ascendente = " desc";
        }

        if (nuevoOrdenado.ToLower() != strOrdenado.ToLower())
        {
            SetSessionObject("IsAscendingRecursos", ascendente);
        }

        SetSessionObject("OrdenadoPorAnteriorRecursos", nuevoOrdenado);

        string ordenadoPor = ((LinkButton)sender).CommandName.ToString() + ascendente;

        this.BuscarMisRecursos(ordenadoPor);
    }

    #endregion
}
