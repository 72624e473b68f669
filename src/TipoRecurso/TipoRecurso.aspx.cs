/*
 * Creates and edits a resource type that has one description per language. The id to edit arrives
 * in session under "ID" and is removed at once, and 0 or absent means a new record. Between
 * postbacks the record lives in session under "TIPO_RECURSO". BuscaDatos makes sure every language
 * from IDIOMA.ListaByID has a grid row, and ActualizaObjDatos writes the grid and the checkbox
 * back before Guardar or Borrar. Deleting a type that ExisteRelacion reports as related instead
 * starts the client function ConfirmarBaja. A posted darBaja target calls DarBaja, which deletes
 * without that check.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Ralsara.ExceptionManagement;
using System.Data.Linq;
using System.Text;
using System.IO;
using System.Linq;
using RALVAVEX.GRSalas.BC;
using System.Collections.Generic;

public partial class TipoRecurso : PageBase
{
    /// <summary>
    /// Same adapter clearing as other pages: user agents with AppleWebKit, Unknown or Chrome after
    /// the first character get default rendering.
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
        // A new session would lack the objects this page reads from session, so it redirects
        // before anything else runs.
        if (Session.IsNewSession)
        {
            Response.Redirect("SessionTimeOut.aspx");
        }

        this.CompruebaPermisos(Page.Request.RawUrl.ToString());
        this.ExecuteEvent(Request["__EVENTTARGET_FNC"], Request["__EVENTARGUMENT_FNC"]);

        if (!Page.IsPostBack)
        {
            int filtroID;
            // For example, ID = 7 edits record 7, while a missing ID gives 0 and a new record.
            if (GetSessionObject("ID") == null)
            {
                filtroID = 0;
            }
            else
            {
                filtroID = Convert.ToInt32(GetSessionObject("ID"));
            }
            // Removing the ID means the next plain load of this page starts a new record unless a
            // caller sets it again.
            Session.Remove("ID");

            if (filtroID == 0)
            {
                // Alta de Tipo recurso
                this.ToolbarEdicion.Eliminar = false;
                TIPO_RECURSO nuevoTipoRecurso = new TIPO_RECURSO();
                // A new type starts active, so InicializarCampos leaves delete hidden only because
                // of the line above.
                nuevoTipoRecurso.BAJA = false;

                this.SetSessionObject("TIPO_RECURSO", nuevoTipoRecurso);
            }
            else
            {
                // Modifica de Tipo recurso
                this.ToolbarEdicion.Eliminar = true;
                // Loads the existing type by id, and its language rows come with it.
                TIPO_RECURSO objTipoRecurso = new TIPO_RECURSO(filtroID);
                this.SetSessionObject("TIPO_RECURSO", objTipoRecurso);
            }


            // BuscaDatos can redirect to the search page when no record is in session, and
            // InicializarCampos then hides delete for records already marked BAJA.
            this.BuscaDatos();
            this.InicializarCampos();
        }

        this.EstablecerApariencia();
    }

    //Para generar el ConfirmarEliminación
    protected override void OnLoadComplete(EventArgs e)
    {
        // Returning false from onclick cancels the click, so Eliminar_Click only posts back after
        // the user accepts the browser confirm on either delete control.
        this.ToolbarEdicion.BotonEliminar.Attributes.Add("onclick", "return confirm('" + Resources.Resource.ConfirmarEliminacionRecurso + "')");
        this.ToolbarEdicion.LinkEliminar.Attributes.Add("onclick", "return confirm('" + Resources.Resource.ConfirmarEliminacionRecurso + "')");
    }

    #region Cosas del framework

    /// <summary>
    /// darBaja is the only custom target handled, and any other value is ignored.
    /// </summary>
    public void ExecuteEvent(string eventTarget, string eventArg)
    {
        if (eventTarget != string.Empty)
        {
            switch (eventTarget)
            {
                case "darBaja":
                    this.DarBaja();
                    break;
            }
        }
    }

    #endregion

    #region Metodos Privados

    private void InicializarCampos()
    {
        try
        {
            TIPO_RECURSO obj = (TIPO_RECURSO)GetSessionObject("TIPO_RECURSO");

            if (obj.BAJA)
            {
                ToolbarEdicion.Eliminar = false;
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    private void EstablecerApariencia()
    {
        this.Page.Title = this.rmGlobal("GestionTipoRecursos");
        this.ToolbarEdicion.Titulo = this.rmGlobal("GestionTipoRecursos");
        // The code box is display only. ActualizaObjDatos reads it back to tell a new record
        // (empty) from an existing one.
        this.txtCodigo.Enabled = false;
    }

    /// <summary>
    /// Fills the header fields and binds the language grid. Each path ensures the grid holds one
    /// row per language, and a missing session record sends the user back to search.
    /// </summary>
    private void BuscaDatos()
    {
        TIPO_RECURSO objtipoRecurso = (TIPO_RECURSO)GetSessionObject("TIPO_RECURSO");

        if (objtipoRecurso != null)
        {
            // A new record gets one empty description per language, with id 0 on each row.
            if (objtipoRecurso.ID_TIPO_RECURSO == 0)
            {
                // Si es un alta, no buscas datos
                txtCodigo.Text = "";

                List<IDIOMA> lstIdiomas = IDIOMA.ListaByID();

                foreach (IDIOMA idioma in lstIdiomas)
                {
                    TIPO_RECURSO_IDIOMA tri = new TIPO_RECURSO_IDIOMA();
                    tri.ID_IDIOMA = idioma.ID_IDIOMA;
                    tri.ID_TIPO_RECURSO = objtipoRecurso.ID_TIPO_RECURSO;
                    tri.DESC_TIPO_RECURSO = string.Empty;
                    tri.IDIOMA = idioma;
                    objtipoRecurso.TIPO_RECURSO_IDIOMA.Add(tri);
                }


                this.grdDescripcion.DataSource = objtipoRecurso.TIPO_RECURSO_IDIOMA;
                this.grdDescripcion.DataBind();
                return;
            }

            txtCodigo.Text = objtipoRecurso.ID_TIPO_RECURSO.ToString();
            chkBaja.Checked = objtipoRecurso.BAJA;
            if (objtipoRecurso.TIPO_RECURSO_IDIOMA.Count > 0)
            {

                List<IDIOMA> lstIdiomas = IDIOMA.ListaByID();
                // When fewer rows exist than languages, each missing language gets a row with the
                // first existing description. For example, with 3 languages and only language 1
                // stored, rows for 2 and 3 are added with language 1's text.
                if (lstIdiomas.Count > objtipoRecurso.TIPO_RECURSO_IDIOMA.Count)
                {
                    foreach (IDIOMA idi in lstIdiomas)
                    {
                        // Rows are matched to languages by ID_IDIOMA.
                        var idio = objtipoRecurso.TIPO_RECURSO_IDIOMA.Where(i => i.ID_IDIOMA.Equals(idi.ID_IDIOMA)).FirstOrDefault();
                        if (idio == null)
                        {
                            TIPO_RECURSO_IDIOMA tri = new TIPO_RECURSO_IDIOMA();
                            tri.ID_IDIOMA = idi.ID_IDIOMA;
                            tri.ID_TIPO_RECURSO = objtipoRecurso.ID_TIPO_RECURSO;
                            tri.DESC_TIPO_RECURSO = objtipoRecurso.TIPO_RECURSO_IDIOMA.FirstOrDefault().DESC_TIPO_RECURSO;
                            tri.IDIOMA = idi;
                            objtipoRecurso.TIPO_RECURSO_IDIOMA.Add(tri);
                        }
                    }
                }

                grdDescripcion.DataSource = objtipoRecurso.TIPO_RECURSO_IDIOMA;
                this.grdDescripcion.DataBind();
                return;
            }
            else
            {
                // An existing type with no descriptions gets empty rows for every language, as a
                // new record does.
                List<IDIOMA> lstIdiomas = IDIOMA.ListaByID();

                foreach (IDIOMA idioma in lstIdiomas)
                {
                    TIPO_RECURSO_IDIOMA tri = new TIPO_RECURSO_IDIOMA();
                    tri.ID_IDIOMA = idioma.ID_IDIOMA;
                    tri.ID_TIPO_RECURSO = objtipoRecurso.ID_TIPO_RECURSO;
                    tri.DESC_TIPO_RECURSO = string.Empty;
                    tri.IDIOMA = idioma;
                    objtipoRecurso.TIPO_RECURSO_IDIOMA.Add(tri);
                }


                this.grdDescripcion.DataSource = objtipoRecurso.TIPO_RECURSO_IDIOMA;
                this.grdDescripcion.DataBind();
                return;
            }
        }
        else
        {
            // Without a record in session, the user returns to the search page with its filter
            // kept.
            Response.Redirect("BuscarTipoRecurso.aspx?existeFiltro=true");
        }
    }

    /// <summary>
    /// Pasa los datos que han sido insertados por pantalla tanto en la cabecera y detalle
    /// a los objetos que se utilizarán para la actualización
    /// </summary>
    /// <param name="obj">Clase de tipo de Recurso</param>
    private void ActualizaObjDatos(TIPO_RECURSO obj)
    {


        // An empty code means the record has not been saved yet, so its id stays 0.
        if (txtCodigo.Text == "")
        {
            obj.ID_TIPO_RECURSO = 0;
        }
        else
        {
            obj.ID_TIPO_RECURSO = Convert.ToInt32(txtCodigo.Text);
        }

        obj.BAJA = chkBaja.Checked;

        int index;
        int numFila = 0;
        foreach (GridViewRow gr in grdDescripcion.Rows)
        {
            // Converts a row on the current grid page into its list position:
            // PageSize*(PageIndex+1)-PageSize is PageSize*PageIndex. With PageSize 10, row 3 on
            // page index 1 gives 13. This needs the list to still be in the order it was bound.
            index = (grdDescripcion.PageSize * (grdDescripcion.PageIndex + 1) - grdDescripcion.PageSize) + gr.RowIndex;
            obj.TIPO_RECURSO_IDIOMA[index].ID_TIPO_RECURSO = obj.ID_TIPO_RECURSO;
            obj.TIPO_RECURSO_IDIOMA[index].DESC_TIPO_RECURSO = ((TextBox)gr.FindControl("txtDescripcion")).Text;
            // The language id is read back from the row's txtID_IDIOMA text box and must parse as
            // an integer.
            obj.TIPO_RECURSO_IDIOMA[index].ID_IDIOMA = int.Parse(((TextBox)gr.FindControl("txtID_IDIOMA")).Text);
            // The first row shown on the current page supplies the header description.
            if (numFila == 0)
            {
                obj.DESC_TIPO_RECURSO = obj.TIPO_RECURSO_IDIOMA[index].DESC_TIPO_RECURSO;
            }
            numFila++;

        }
        this.SetSessionObject("TIPO_RECURSO", obj);
    }

    #endregion

    #region Cosas de la tool bar edición (Salir, Guardar, Eliminar)
    protected void Salir_Click(object sender, EventArgs e)
    {
        Response.Redirect("BuscarTipoRecurso.aspx?existeFiltro=true");
    }

    protected void Guardar_Click(object sender, EventArgs e)
    {
        GrabaDatos();
    }

    protected void Eliminar_Click(object sender, EventArgs e)
    {
        BorraDatos();
    }

    #endregion

    #region Capa DataGrid del detalle - CRUD básico

    private void GrabaDatos()
    {
        TIPO_RECURSO obj = (TIPO_RECURSO)GetSessionObject("TIPO_RECURSO");
        ActualizaObjDatos(obj);
        try
        {
            obj.Guardar();
            Response.Redirect("BuscarTipoRecurso.aspx?existeFiltro=true", true);
        }
        catch (BusinessException ex)
        {
            MostrarMensajeError(ex.Message);
        }
    }

    /// <summary>
    /// A code that was never saved only gets a warning and hides the delete control. Otherwise
    /// ExisteRelacion decides between the client confirmation and a direct Borrar with a redirect.
    /// </summary>
    private void BorraDatos()
    {
        try
        {
            TIPO_RECURSO obj = (TIPO_RECURSO)GetSessionObject("TIPO_RECURSO");
            ActualizaObjDatos(obj);
            if (txtCodigo.Text == string.Empty)
            {
                //No se puede eliminar aquellos registros que no han sido creados
                MostrarAviso(rmGlobal("EliminarRegistroCreado"));
                ToolbarEdicion.Eliminar = false;
            }
            else
            {
                // Comprobar que NO exista ningún recurso que tenga este Tipo de Recurso
                if (obj.ExisteRelacion())
                {
                    // Builds the script block with its own script tags, which is why the last
                    // RegisterStartupScript argument is false.
                    StringBuilder codigoScript = new StringBuilder();
                    StringWriter codigoScriptWriter = new StringWriter(codigoScript);

                    codigoScriptWriter.WriteLine("<script>");
                    codigoScriptWriter.WriteLine("ConfirmarBaja();");
                    codigoScriptWriter.WriteLine("</script>");
                    if (!Page.ClientScript.IsClientScriptBlockRegistered("ScriptActualizaTipoR"))
                    {
                        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, Page.GetType(),
                            ClientID + "ScriptActualizaTipoR", codigoScriptWriter.ToString(), false);
                    }
                }
                else
                {
                    obj.Borrar();
                    Response.Redirect("BuscarTipoRecurso.aspx?existeFiltro=true", true);
                }
            }
        }
        catch (BusinessException ex)
        {
            // Error inesperado
            MostrarMensajeError("<UL>" + ex.Message + "</UL>");
        }
    }

    /// <summary>
    /// Deletes after copying the screen data without asking ExisteRelacion, and is reached only
    /// through the darBaja custom event.
    /// </summary>
    private void DarBaja()
    {
        try
        {
            TIPO_RECURSO obj = (TIPO_RECURSO)GetSessionObject("TIPO_RECURSO");
            //Actualizamos el objeto con los datos que están en la pantalla
            ActualizaObjDatos(obj);

            obj.Borrar();
            Response.Redirect("BuscarTipoRecurso.aspx?existeFiltro=true", true);
        }
        catch (BusinessException ex)
        {
            // Error inesperado
            MostrarMensajeError("<UL>" + ex.Message + "</UL>");
        }
    }


    #endregion
}
