/*
 * Page that BuscarUsuario redirects to on a new session; its connect button sends the user to
 * Default.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using RALVAVEX.GRSalas.BC;

public partial class SessionTimeOut : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }

    protected void btnConectar_Click(object sender, EventArgs e)
    {
        Response.Redirect("Default.aspx");
    }
}
