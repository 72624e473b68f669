/*
 * Lets the signed-in user edit one preference record holding a building, room, time zone and
 * language. On first load, the record for the session user's email goes into session under
 * "PREFERENCIAS". The combo boxes are filled, and BuscaDatos copies the stored values into them.
 * Country, building and room lists cascade, so each change refills the lists that depend on it. On
 * save or delete, ActualizaObjDatos copies the combo selections back into that session object
 * before the business call, and the page then redirects to Default.aspx. Business errors are shown
 * on the page instead.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using Ralsara.ExceptionManagement;
using RALVAVEX.GRSalas.BC;

public partial class Preferencia : PageBase
{
    /// <summary>
    /// Clears the control adapters when the user agent contains AppleWebKit, Unknown or Chrome
    /// after its first character, so those browsers get default control rendering. With a null user
    /// agent, each comparison is false and nothing is cleared.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if ((Request.UserAgent?.IndexOf("AppleWebKit") > 0) ||
            (Request.UserAgent?.IndexOf("Unknown") > 0) ||
            (Request.UserAgent?.IndexOf("Chrome") > 0))
        {
            Request.Browser.Adapters.Clear();
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A new session has no USUARIO_SESION object for the casts below to read. Redirect with
        // its default ends the response, so nothing after this runs.
        if (Session.IsNewSession)
        {
            Response.Redirect("SessionTimeOut.aspx");
        }

        // The permission check runs on every request, postbacks included, before any data is
        // touched.
        this.CompruebaPermisos(Page.Request.RawUrl.ToString());
        this.ExecuteEvent(Request["__EVENTTARGET_FNC"], Request["__EVENTARGUMENT_FNC"]);
      
        if (!Page.IsPostBack)
        {
            // The logged-in user from session supplies the email that keys the preference record.
            RALVAVEX.GRSalas.BC.USUARIO objUser = (RALVAVEX.GRSalas.BC.USUARIO)GetSessionObject("USUARIO_SESION");

            PREFERENCIAS objPref = new PREFERENCIAS(objUser.EMAIL);

            if (objPref == null)
            {
                // Nueva
                this.ToolbarEdicion.Eliminar = false;
                PREFERENCIAS newPref = new PREFERENCIAS();
                newPref.EMAIL_USUARIO = objUser.EMAIL;
                this.SetSessionObject("PREFERENCIAS", newPref);
            }
            else
            {
                // Existente
                this.ToolbarEdicion.Eliminar = true;
                // Keeping the loaded record in session lets later postbacks edit the same object.
                this.SetSessionObject("PREFERENCIAS", objPref);
            }

            // The lists must be filled before BuscaDatos, which sets values only on lists that
            // already have items.
            InicializarCampos();
            BuscaDatos();
        }

        // Runs on postbacks too, so the title and the user label are set on every request.
        EstablecerApariencia();
    }

    #region Metodos Privados

    private void InicializarCampos()
    {
        try
        {
            #region Paises

            // Countries come from the PAISES_SESION array as returned by
            // SALA.ListarPaisesConSalas. A null result leaves only the placeholder item.
            List<WSRalvavexBuscador.WsPais> lista = SALA.ListarPaisesConSalas((WSRalvavexBuscador.WsPais[])this.GetSessionObject("PAISES_SESION"));
            if (lista != null)
            {
                this.cboPais.Items.Clear();

                this.cboPais.DataSource = lista;
                this.cboPais.DataValueField = "ID_PAIS";
                this.cboPais.DataTextField = "DESC_PAIS";
                this.cboPais.DataBind();
                // The placeholder at index 0 has an empty value, which every Rellena method and
                // ActualizaObjDatos read as "nothing selected".
                cboPais.Items.Insert(0, new System.Web.UI.WebControls.ListItem(Resources.Resource.Seleccione, string.Empty));
            }
            else
            {
                this.cboPais.Items.Clear();
                cboPais.Items.Insert(0, new System.Web.UI.WebControls.ListItem(Resources.Resource.Seleccione, string.Empty));
            }
         
            // Buildings follow whatever country is selected at this point, and rooms follow the
            // resulting building selection.
            RellenaEdificios(this.cboPais.SelectedValue);
            RellenaSalas(this.cboEdificio.SelectedValue);

            #endregion

            #region TIME_ZONE

            this.cboZonaHoraria.Items.Clear();
            this.cboZonaHoraria.DataSource = RALVAVEX.GRSalas.BC.TIME_ZONE.Lista();
            this.cboZonaHoraria.DataValueField = "ID_TIME_ZONE";
            this.cboZonaHoraria.DataTextField = "DESC_TIME_ZONE";
            this.cboZonaHoraria.DataBind();
            cboZonaHoraria.Items.Insert(0, new System.Web.UI.WebControls.ListItem(Resources.Resource.Seleccione, string.Empty));

            #endregion

            #region IDIOMA
            this.cboIdioma.Items.Clear();
            this.cboIdioma.DataSource = RALVAVEX.GRSalas.BC.IDIOMA.Lista();
            this.cboIdioma.DataValueField = "ID_IDIOMA";
            this.cboIdioma.DataTextField = "DESC_IDIOMA";
            this.cboIdioma.DataBind();
            cboIdioma.Items.Insert(0, new System.Web.UI.WebControls.ListItem(Resources.Resource.Seleccione, string.Empty));
            #endregion
        }
        catch (Exception ex)
        {
            // Any failure is rethrown as a plain Exception that carries only the original message.
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Refills the building list for a country id and always ends with the placeholder at index 0.
    /// An empty id gives only the placeholder. A non-empty id must parse as an integer, or
    /// int.Parse throws into the catch.
    /// </summary>
    private void RellenaEdificios(string idPais)
    {
        try
        {
            if( idPais != string.Empty )
            {
                this.cboEdificio.Items.Clear();
                this.cboEdificio.DataSource = EDIFICIO.ListarEdificios(string.Empty, false, int.Parse(idPais), null);
                this.cboEdificio.DataValueField = "ID_EDIFICIO";
                this.cboEdificio.DataTextField = "DESC_EDIFICIO";
                this.cboEdificio.DataBind();
                cboEdificio.Items.Insert(0, new System.Web.UI.WebControls.ListItem(Resources.Resource.Seleccione, string.Empty));
            }
            else
            {
                this.cboEdificio.Items.Clear();
                cboEdificio.Items.Insert(0, new System.Web.UI.WebControls.ListItem(Resources.Resource.Seleccione, string.Empty));
            }
         
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Refills the room list for a building id, in the same way as RellenaEdificios. An empty id
    /// leaves just the placeholder, and a non-integer id throws from int.Parse.
    /// </summary>
    private void RellenaSalas(string idEdificio)
    {
        try
        {
            if (idEdificio != string.Empty)
            {
                this.cboSala.Items.Clear();
                this.cboSala.DataSource = SALA.ListarSalasEdificio(int.Parse(idEdificio));
                this.cboSala.DataValueField = "ID_SALA";
                this.cboSala.DataTextField = "DESC_SALA";
                this.cboSala.DataBind();
                cboSala.Items.Insert(0, new System.Web.UI.WebControls.ListItem(Resources.Resource.Seleccione, string.Empty));
            }
            else
            {
                this.cboSala.Items.Clear();
                cboSala.Items.Insert(0, new System.Web.UI.WebControls.ListItem(Resources.Resource.Seleccione, string.Empty));
            }

        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }


    /// <summary>
    /// The label reads as NOMBRE, a space, APELLIDO1, then the email in parentheses.
    /// </summary>
    private void EstablecerApariencia()
    {
        this.Page.Title = this.rmGlobal("PreferenciaUsuario");
        this.ToolbarEdicion.Titulo = this.rmGlobal("PreferenciaUsuario");

        RALVAVEX.GRSalas.BC.USUARIO usuario =(RALVAVEX.GRSalas.BC.USUARIO) GetSessionObject("USUARIO_SESION");
        this.txtUsuario.Text = usuario.NOMBRE + " " + usuario.APELLIDO1 + " (" + usuario.EMAIL + ")";
    }

    public void ExecuteEvent(String eventTarget, String eventArg)
    {
        if (eventTarget != string.Empty)
        {
            switch (eventTarget)
            {

            }
        }
    }

    /// <summary>
    /// A country change refills buildings first and then rooms from the new building selection, so
    /// rooms of the previous country's building are not left in the list.
    /// </summary>
    protected void cboPais_SelectedIndexChanged(object sender, EventArgs e)
    {
         RellenaEdificios(this.cboPais.SelectedValue);
         RellenaSalas(this.cboEdificio.SelectedValue);
    }

    protected void cboEdificio_SelectedIndexChanged(object sender, EventArgs e)
    {
         RellenaSalas(this.cboEdificio.SelectedValue);
    }


    /// <summary>
    /// Copies the session record into the combos, or sends the user to Default.aspx when there is
    /// none. Each dependent list is refilled for its stored parent before a value is set on it, and
    /// the Count checks skip setting a value on an empty list.
    /// </summary>
    private void BuscaDatos()
    {
        PREFERENCIAS objPref = (PREFERENCIAS)GetSessionObject("PREFERENCIAS");

        if (objPref != null)
        {
            // A record without an email leaves every combo at the state InicializarCampos gave it.
            if (objPref.EMAIL_USUARIO != null && objPref.EMAIL_USUARIO != string.Empty)
            {
                if (cboPais.Items.Count > 0)
                {
                    // The country is taken from the record's EDIFICIO, not stored directly on the
                    // preference.
                    cboPais.SelectedValue = objPref.EDIFICIO.ID_PAIS.ToString();
                }

                RellenaEdificios(objPref.EDIFICIO.ID_PAIS.ToString());

                if (cboEdificio.Items.Count > 0)
                {
                    cboEdificio.SelectedValue = objPref.ID_EDIFICIO.ToString();
                }

                // Rooms are loaded for the building that ended up selected in the combo, which is
                // the stored ID_EDIFICIO when the assignment above succeeded.
                RellenaSalas(cboEdificio.SelectedValue);


                if (cboSala.Items.Count > 0)
                {
                    cboSala.SelectedValue = objPref.ID_SALA.ToString();
                }

                if (cboZonaHoraria.Items.Count > 0)
                {
                    cboZonaHoraria.SelectedValue = objPref.ID_TIME_ZONE.ToString();
                }

                if (cboIdioma.Items.Count > 0)
                {
                    cboIdioma.SelectedValue = objPref.ID_IDIOMA.ToString();

                }

              
            }

        }
        else
        {
            Response.Redirect("Default.aspx");
        }
    }

     /// <summary>
     /// Rebuilds the record's references from the combos. Each non-empty selection becomes a new
     /// object holding only its id, and an empty one sets that reference to null. The country is
     /// not written back; it is implied by the building.
     /// </summary>
     private void ActualizaObjDatos(PREFERENCIAS obj)
    {
        if (this.cboEdificio.SelectedValue != string.Empty)
        {
            EDIFICIO objE = new EDIFICIO();
            objE.ID_EDIFICIO = int.Parse(this.cboEdificio.SelectedValue);
            obj.EDIFICIO = objE;
        }
        else
        {
            obj.EDIFICIO = null;
        }

        if (this.cboSala.SelectedValue != string.Empty)
        {
            SALA objS = new SALA();
            objS.ID_SALA = int.Parse(this.cboSala.SelectedValue);
            obj.SALA = objS;
        }
        else
        {
            obj.SALA = null;
        }

        if (this.cboZonaHoraria.SelectedValue != string.Empty)
        {
            RALVAVEX.GRSalas.BC.TIME_ZONE objT = new RALVAVEX.GRSalas.BC.TIME_ZONE();
            objT.ID_TIME_ZONE = int.Parse(this.cboZonaHoraria.SelectedValue);
            obj.TIME_ZONE = objT;
        }
        else
        {
            obj.TIME_ZONE = null;
        }

        if (this.cboIdioma.SelectedValue != string.Empty)
        {
            RALVAVEX.GRSalas.BC.IDIOMA objI = new RALVAVEX.GRSalas.BC.IDIOMA();
            objI.ID_IDIOMA = int.Parse(this.cboIdioma.SelectedValue);
            obj.IDIOMA = objI;
        }
        else
        {
            obj.IDIOMA = null;
        }


        // The email is taken again from the session user, so the record is saved under the current
        // user.
        RALVAVEX.GRSalas.BC.USUARIO usuario=(RALVAVEX.GRSalas.BC.USUARIO) GetSessionObject("USUARIO_SESION");
        obj.EMAIL_USUARIO = usuario.EMAIL;

        // Stores the updated record back in session for the Guardar or Borrar call that follows.
        this.SetSessionObject("PREFERENCIAS", obj);
    }

    #endregion



    protected void Salir_Click(object sender, EventArgs e)
    {
        Response.Redirect("Default.aspx");
    }

    protected void Guardar_Click(object sender, EventArgs e)
    {
        GrabaDatos();
    }

    protected void Eliminar_Click(object sender, EventArgs e)
    {
        BorraDatos();
    }

    /// <summary>
    /// ActualizaObjDatos runs before the try, so only a BusinessException from Guardar is caught
    /// and shown. A parse error while copying the combos passes through.
    /// </summary>
    private void GrabaDatos()
    {
        PREFERENCIAS obj = (PREFERENCIAS)GetSessionObject("PREFERENCIAS");
        ActualizaObjDatos(obj);
        try
        {
            obj.Guardar();
            // Redirect with true ends the response by throwing ThreadAbortException, which the
            // BusinessException catch does not intercept.
            Response.Redirect("Default.aspx", true);
        }
        catch (BusinessException ex)
        {
            MostrarMensajeError(ex.Message);
        }
    }

    /// <summary>
    /// Works like GrabaDatos but calls Borrar, with the copy from the screen inside the try.
    /// Business errors are wrapped in UL tags for display.
    /// </summary>
    private void BorraDatos()
    {
        try
        {
            PREFERENCIAS obj = (PREFERENCIAS)GetSessionObject("PREFERENCIAS");
            ActualizaObjDatos(obj);

            obj.Borrar();
            Response.Redirect("Default.aspx", true);
        }
        catch (BusinessException ex)
        {
            // Error inesperado
            MostrarMensajeError("<UL>" + ex.Message + "</UL>");
        }
    }

  
}
