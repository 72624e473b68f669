<%@ Page Language="C#" Inherits="BuscarUsuario" MasterPageFile="~/MasterPage.master" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagPrefix="uc" TagName="Toolbar" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <uc:Toolbar ID="ToolbarBusqueda" runat="server" />
    <table>
        <tr><td>Nombre</td><td><asp:TextBox ID="txtNombre" runat="server" /></td></tr>
        <tr><td>Apellidos</td><td><asp:TextBox ID="txtApellidos" runat="server" /></td></tr>
        <tr><td>Correo electrónico</td><td><asp:TextBox ID="txtEmail" runat="server" /></td></tr>
        <tr><td>Activo</td><td><asp:CheckBox ID="chkActivo" runat="server" Checked="true" /></td></tr>
    </table>
    <asp:Label ID="lblNumRegistros" runat="server" />
    <asp:GridView ID="grdBuscar" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
        OnRowDataBound="grdBuscar_RowDataBound" OnPageIndexChanging="grdBuscar_PageIndexChanging">
        <Columns>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="Codigo" OnClick="OrdenarPor" Text="Código" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:TextBox ID="txtCodigo" runat="server" ReadOnly="true" Text='<%# Eval("Codigo") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="Descripcion" OnClick="OrdenarPor" Text="Nombre" />
                </HeaderTemplate>
                <ItemTemplate><%# Eval("Descripcion") %></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="Apellidos" OnClick="OrdenarPor" Text="Apellidos" />
                </HeaderTemplate>
                <ItemTemplate><%# Eval("Apellidos") %></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="Email" OnClick="OrdenarPor" Text="Correo electrónico" />
                </HeaderTemplate>
                <ItemTemplate><%# Eval("Email") %></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="Activo" OnClick="OrdenarPor" Text="Activo" />
                </HeaderTemplate>
                <ItemTemplate><asp:CheckBox runat="server" Enabled="false" Checked='<%# Eval("Activo") %>' /></ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</asp:Content>
