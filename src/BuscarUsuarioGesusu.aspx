<%@ Page Language="C#" Inherits="BuscarUsuarioGesusu" MasterPageFile="~/MasterPageEmpty.master" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagPrefix="uc" TagName="Toolbar" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <uc:Toolbar ID="ToolbarBusqueda" runat="server" />
    <table>
        <tr><td>Nombre</td><td><asp:TextBox ID="txtNombre" runat="server" /></td></tr>
        <tr><td>Primer apellido</td><td><asp:TextBox ID="txtApellido1" runat="server" /></td></tr>
        <tr><td>Segundo apellido</td><td><asp:TextBox ID="txtApellido2" runat="server" /></td></tr>
    </table>
    <asp:Label ID="lblNumRegistros" runat="server" />
    <asp:GridView ID="grdBuscar" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
        OnRowDataBound="grdBuscar_RowDataBound" OnPageIndexChanging="grdBuscar_PageIndexChanging">
        <Columns>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="NOMBRE" OnClick="OrdenarPor" Text="Nombre" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:TextBox ID="txtCodigo" runat="server" ReadOnly="true" Visible="false" Text='<%# Eval("ID_PERSONA") %>' />
                    <asp:TextBox ID="txtApellido1" runat="server" ReadOnly="true" Visible="false" Text='<%# Eval("APELLIDO1") %>' />
                    <asp:TextBox ID="txtApellido2" runat="server" ReadOnly="true" Visible="false" Text='<%# Eval("APELLIDO2") %>' />
                    <asp:TextBox ID="txtDescripcion" runat="server" ReadOnly="true" Text='<%# Eval("NOMBRE") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="EMAIL" OnClick="OrdenarPor" Text="Correo electrónico" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:TextBox ID="txtEmail" runat="server" ReadOnly="true" Text='<%# Eval("EMAIL") %>' />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</asp:Content>
