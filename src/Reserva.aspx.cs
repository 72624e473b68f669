using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RALVAVEX.GRSalas.BC;
using Ralsara.ExceptionManagement;

/// <summary>
/// Reserva de una sala: una nueva, o la que se abre desde la página de inicio ("ID"), entera o en una de sus
/// repeticiones ("ID_REPETICION").
/// </summary>
public class Reserva : PageBase
{
    protected Includes_Toolbar ToolbarEdicion;
    protected DropDownList cboPais;
    protected DropDownList cboEdificio;
    protected DropDownList cboSala;
    protected Includes_Controles_RalsaraTexto txtFecha;
    protected Includes_Controles_RalsaraTexto txtHoraInicio;
    protected Includes_Controles_RalsaraTexto txtHoraFin;
    protected Includes_Controles_RalsaraTexto txtAsunto;
    protected Includes_Controles_RalsaraNumerico txtRepeticiones;
    protected CheckBoxList cblTiposRecurso;

    #region Page Load

    /// <summary>
    /// Carga de la página
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_PreInit(object sender, EventArgs e)
    {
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
            Response.Redirect("SessionTimeOut.aspx");
        }

        CompruebaPermisos(this.Page.Request.RawUrl.ToString());

        ExecuteEvent(Request["__EVENTTARGET_FNC"], Request["__EVENTARGUMENT_FNC"]);

        if (!Page.IsPostBack)
        {
            txtAsunto.Focus();

            // Convert.ToInt32 turns a missing session value into 0, so no "ID" means a new
            // reservation and no "ID_REPETICION" means none chosen.
            int iIdReserva = Convert.ToInt32(GetSessionObject("ID"));
            int iIdRepeticion = Convert.ToInt32(GetSessionObject("ID_REPETICION"));

            // Both keys are read only once. Postbacks work from "RESERVA" and
            // "RESERVA_REPETICION".
            Session.Remove("ID");
            Session.Remove("ID_REPETICION");

            RESERVA obj;
            RESERVA_REPETICION objRepeticion;
            if (iIdReserva == 0)
            {
                ToolbarEdicion.Eliminar = false;
                obj = new RESERVA();
                // A new reservation starts with one repetition.
                obj.REPETICIONES = 1;
                objRepeticion = new RESERVA_REPETICION();
            }
            else
            {
                ToolbarEdicion.Eliminar = true;
                obj = new RESERVA(iIdReserva);

                //Sin repetición elegida, la primera; si hay más, con ID_REPETICION 0 los cambios van a toda la serie
                List<RESERVA_REPETICION> repeticiones = obj.ListarRepeticiones();
                // First throws when nothing matches. A stored reservation therefore needs at least
                // one repetition, and a given ID_REPETICION must be one of its own.
                objRepeticion = iIdRepeticion != 0 ? repeticiones.First(r => r.ID_REPETICION == iIdRepeticion) : repeticiones.First();
                // The first repetition still supplies the date and times shown. ID_REPETICION 0 is
                // the marker that EstablecerApariencia and BorraDatos read as the whole series.
                if (iIdRepeticion == 0 && repeticiones.Count > 1)
                    objRepeticion.ID_REPETICION = 0;
            }

            SetSessionObject("RESERVA", obj);
            SetSessionObject("RESERVA_REPETICION", objRepeticion);

            InicializarCampos();
            BuscaDatos();
        }

        EstablecerApariencia();
    }

    protected override void OnLoadComplete(EventArgs e)
    {
        // Delete asks for confirmation in the browser; returning false from onclick stops the
        // postback.
        ToolbarEdicion.BotonEliminar.Attributes.Add("onclick", "return confirm('" + rmGlobal("ConfirmarCancelacionReserva") + "')");
    }

    #endregion

    #region "Métodos Privados"

    private void InicializarCampos()
    {
        try
        {
            List<WSRalvavexBuscador.WsPais> lista = SALA.ListarPaisesConSalas((WSRalvavexBuscador.WsPais[])GetSessionObject("PAISES_SESION"));
            cboPais.Items.Clear();
            if (lista != null)
            {
                cboPais.DataSource = lista;
                cboPais.DataValueField = "ID_PAIS";
                cboPais.DataTextField = "DESC_PAIS";
                cboPais.DataBind();
            }
            cboPais.Items.Insert(0, new ListItem(Resources.Resource.Seleccione, ""));
            // Each fill cascades to the list below it, so on first load the buildings, rooms and
            // resource types hold nothing but their placeholders.
            RellenaEdificios(cboPais.SelectedValue);

            RESERVA_REPETICION objRepeticion = (RESERVA_REPETICION)GetSessionObject("RESERVA_REPETICION");
            // A repetition with ESTADO "C" gets no Delete button.
            if (objRepeticion.ESTADO == "C")
                ToolbarEdicion.Eliminar = false;
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Edificios (no de baja) del país elegido, y sus salas
    /// </summary>
    private void RellenaEdificios(string idPais)
    {
        cboEdificio.Items.Clear();
        if (idPais != string.Empty)
        {
            cboEdificio.DataSource = EDIFICIO.ListarEdificios(string.Empty, false, int.Parse(idPais), null);
            cboEdificio.DataValueField = "ID_EDIFICIO";
            cboEdificio.DataTextField = "DESC_EDIFICIO";
            cboEdificio.DataBind();
        }
        cboEdificio.Items.Insert(0, new ListItem(Resources.Resource.Seleccione, ""));
        RellenaSalas(cboEdificio.SelectedValue);
    }

    /// <summary>
    /// Salas (no de baja) del edificio elegido, y sus tipos de recurso
    /// </summary>
    private void RellenaSalas(string idEdificio)
    {
        cboSala.Items.Clear();
        if (idEdificio != string.Empty)
        {
            cboSala.DataSource = SALA.ListarSalasEdificio(int.Parse(idEdificio));
            cboSala.DataValueField = "ID_SALA";
            cboSala.DataTextField = "DESC_SALA";
            cboSala.DataBind();
        }
        cboSala.Items.Insert(0, new ListItem(Resources.Resource.Seleccione, ""));
        RellenaTiposRecurso(cboSala.SelectedValue);
    }

    /// <summary>
    /// Tipos de recurso que ofrece la sala elegida, con su descripción en el idioma de la sesión
    /// </summary>
    private void RellenaTiposRecurso(string idSala)
    {
        cblTiposRecurso.Items.Clear();
        if (idSala != string.Empty)
        {
            SALA objSala = new SALA(int.Parse(idSala));
            // "IDIOMA" must be in the session, and the descriptions come in that language.
            IDIOMA idi = new IDIOMA(GetSessionObject("IDIOMA").ToString());
            // Only resource types whose Codigo is in the room's TIPOS_RECURSO are offered.
            cblTiposRecurso.DataSource = TIPO_RECURSO.Listar_LeftJoin(idi.ID_IDIOMA).Where(t => objSala.TIPOS_RECURSO.Contains(t.Codigo));
            cblTiposRecurso.DataValueField = "Codigo";
            cblTiposRecurso.DataTextField = "Descripcion";
            cblTiposRecurso.DataBind();
        }
    }

    protected void cboPais_SelectedIndexChanged(object sender, EventArgs e)
    {
        RellenaEdificios(cboPais.SelectedValue);
    }

    protected void cboEdificio_SelectedIndexChanged(object sender, EventArgs e)
    {
        RellenaSalas(cboEdificio.SelectedValue);
    }

    protected void cboSala_SelectedIndexChanged(object sender, EventArgs e)
    {
        RellenaTiposRecurso(cboSala.SelectedValue);
    }

    /// <summary>
    /// Devuelve el aspecto de la página: la sala, las repeticiones y los recursos solo se eligen en una reserva nueva,
    /// y la fecha no se cambia a toda una serie
    /// </summary>
    private void EstablecerApariencia()
    {
        this.Page.Title = this.rmGlobal("GestionReservas");
        ToolbarEdicion.Titulo = this.rmGlobal("GestionReservas");

        RESERVA obj = (RESERVA)GetSessionObject("RESERVA");
        RESERVA_REPETICION objRepeticion = (RESERVA_REPETICION)GetSessionObject("RESERVA_REPETICION");
        bool nueva = obj.ID_RESERVA == 0;
        cboPais.Enabled = nueva;
        cboEdificio.Enabled = nueva;
        cboSala.Enabled = nueva;
        txtRepeticiones.Visible = nueva;
        cblTiposRecurso.Visible = nueva;
        // A single repetition can move to another date; the whole series, with ID_REPETICION 0,
        // cannot.
        txtFecha.Enabled = nueva || objRepeticion.ID_REPETICION != 0;
    }

    public void ExecuteEvent(string eventTarget, string eventArg)
    {
        if (eventTarget != string.Empty)
        {
            switch (eventTarget)
            {

            }
        }
    }

    /// <summary>
    /// Busca los datos de la reserva en cuestión en caso de que no sea nueva
    /// </summary>
    private void BuscaDatos()
    {
        RESERVA obj = (RESERVA)GetSessionObject("RESERVA");
        RESERVA_REPETICION objRepeticion = (RESERVA_REPETICION)GetSessionObject("RESERVA_REPETICION");

        //Se comprueba si es nueva
        if (obj.ID_RESERVA == 0)
        {
            // A new reservation only shows the repetition count; the other fields stay empty.
            txtRepeticiones.Numero = obj.REPETICIONES;
        }
        else
        {
            SALA objSala = new SALA(obj.ID_SALA);
            // The order is country, buildings, building, rooms, room: each fill rebuilds the list
            // below it and drops its selection.
            Seleccionar(cboPais, new EDIFICIO(objSala.ID_EDIFICIO).ID_PAIS);
            RellenaEdificios(cboPais.SelectedValue);
            Seleccionar(cboEdificio, objSala.ID_EDIFICIO);
            RellenaSalas(cboEdificio.SelectedValue);
            Seleccionar(cboSala, objSala.ID_SALA);

            txtAsunto.Text = obj.ASUNTO;
            txtFecha.Text = objRepeticion.FECHA.ToShortDateString();
            // The escaped colon gives hours and minutes, so 9 h 5 min shows as "09:05".
            txtHoraInicio.Text = objRepeticion.HORA_INICIO.ToString(@"hh\:mm");
            txtHoraFin.Text = objRepeticion.HORA_FIN.ToString(@"hh\:mm");
        }
    }

    /// <summary>
    /// Actualiza los objetos que se guardan en la sesión para luego hacer las comprobaciones pertinentes al usuario
    /// </summary>
    private void ActualizaObjDatos(RESERVA obj, RESERVA_REPETICION objRepeticion)
    {
        obj.ASUNTO = txtAsunto.Text;

        DateTime fecha;
        // Parsing uses the current culture. Text that does not parse is stored as
        // DateTime.MinValue or TimeSpan.Zero rather than throwing here.
        objRepeticion.FECHA = DateTime.TryParse(txtFecha.Text, out fecha) ? fecha.Date : DateTime.MinValue;
        TimeSpan hora;
        objRepeticion.HORA_INICIO = TimeSpan.TryParse(txtHoraInicio.Text, out hora) ? hora : TimeSpan.Zero;
        objRepeticion.HORA_FIN = TimeSpan.TryParse(txtHoraFin.Text, out hora) ? hora : TimeSpan.Zero;

        // Owner, room, repetitions and resources are set only for a new reservation; a stored one
        // keeps its own.
        if (obj.ID_RESERVA == 0)
        {
            //La persona que ha iniciado sesión reserva la sala elegida
            obj.EMAIL_USUARIO = ((USUARIO)GetSessionObject("USUARIO_SESION")).EMAIL;
            // No room chosen stores -1.
            obj.ID_SALA = cboSala.SelectedValue != string.Empty ? int.Parse(cboSala.SelectedValue) : -1;
            // An empty repetitions box stores null.
            obj.REPETICIONES = txtRepeticiones.Numero.HasValue ? (int?)txtRepeticiones.Numero.Value : null;
            // These are the codes of the ticked resource types, parsed as int.
            obj.TIPOS_RECURSO = cblTiposRecurso.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => int.Parse(i.Value)).ToList();
        }

        SetSessionObject("RESERVA", obj);
        SetSessionObject("RESERVA_REPETICION", objRepeticion);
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
        Response.Redirect("Default.aspx");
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
    /// Método que se invoca cuando se quiere cancelar la reserva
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
    /// Método utilizado para guardar en base de datos la reserva nueva o los cambios de la guardada
    /// </summary>
    private void GrabaDatos()
    {
        RESERVA obj = (RESERVA)GetSessionObject("RESERVA");
        RESERVA_REPETICION objRepeticion = (RESERVA_REPETICION)GetSessionObject("RESERVA_REPETICION");
        ActualizaObjDatos(obj, objRepeticion);

        try
        {
            obj.Guardar(objRepeticion);
            // The message travels in the session to the page reached by the redirect.
            SetSessionObject("MENSAJE_RESERVA", rmGlobal("ReservaGuardada"));
            // The redirect ends the response by throwing ThreadAbortException, which this catch
            // does not take.
            Response.Redirect("Default.aspx", true);
        }
        catch (BusinessException ex)
        {
            MostrarMensajeError(ex.Message);
        }
    }

    /// <summary>
    /// Método que cancela la repetición abierta o, con ID_REPETICION 0, todas las de la serie
    /// </summary>
    private void BorraDatos()
    {
        RESERVA obj = (RESERVA)GetSessionObject("RESERVA");
        RESERVA_REPETICION objRepeticion = (RESERVA_REPETICION)GetSessionObject("RESERVA_REPETICION");

        // A reservation that was never saved has nothing to cancel.
        if (obj.ID_RESERVA == 0)
        {
            MostrarAviso(this.rmGlobal("EliminarRegistroCreado"));
            ToolbarEdicion.Eliminar = false;
        }
        else
        {
            // ID_REPETICION 0 cancels every repetition listed for the reservation, one call each.
            // Otherwise only the open repetition is cancelled.
            List<RESERVA_REPETICION> repeticiones = objRepeticion.ID_REPETICION == 0 ? obj.ListarRepeticiones() : new List<RESERVA_REPETICION> { objRepeticion };
            foreach (RESERVA_REPETICION repeticion in repeticiones)
            {
                obj.CancelaReserva(repeticion);
            }
            SetSessionObject("MENSAJE_RESERVA", rmGlobal("ReservaCancelada"));
            Response.Redirect("Default.aspx", true);
        }
    }

    #endregion
}
