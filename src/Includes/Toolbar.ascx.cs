using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Barra de botones de las páginas de búsqueda y de edición. Cada botón llama por su nombre
/// (CommandName) al manejador protegido de la página; los que la página no tiene no se muestran.
/// Los enlaces (LinkEliminar, LinkReservar) son la versión compacta de los botones y no se muestran.
/// </summary>
public partial class Includes_Toolbar : UserControl
{
    #region "Propiedades"

    /// <summary>Título de la barra.</summary>
    public string Titulo
    {
        get { return litTitulo.Text; }
        set { litTitulo.Text = value; }
    }

    /// <summary>Si se muestra el botón de eliminar (solo si la página tiene Eliminar_Click; no se guarda entre envíos).</summary>
    public bool Eliminar
    {
        get { return BotonEliminar.Visible; }
        set { BotonEliminar.Visible = value && Manejador(BotonEliminar.CommandName) != null; }
    }

    #endregion

    #region "Eventos"

    /// <summary>Muestra solo los botones cuyo manejador tiene la página.</summary>
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        foreach (Button boton in new[] { btnBuscar, btnNuevo, btnExcel, btnGuardar, BotonEliminar, BotonReservar, btnSalir })
        {
            boton.Visible = Manejador(boton.CommandName) != null;
        }
    }

    /// <summary>Pasa la pulsación al manejador de la página.</summary>
    protected void Pulsar(object sender, EventArgs e)
    {
        MethodInfo metodo = Manejador(((IButtonControl)sender).CommandName);
        if (metodo != null)
        {
            ((EventHandler)Delegate.CreateDelegate(typeof(EventHandler), Page, metodo))(sender, e);
        }
    }

    private MethodInfo Manejador(string nombre)
    {
        return Page.GetType().GetMethod(nombre, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
            null, new[] { typeof(object), typeof(EventArgs) }, null);
    }

    #endregion
}
