<%@ Page Language="C#" Inherits="BuscarTipoRecurso" MasterPageFile="~/MasterPage.master" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagPrefix="uc" TagName="Toolbar" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <uc:Toolbar ID="ToolbarBusqueda" runat="server" />
    <table>
        <tr><td>Descripción</td><td><asp:TextBox ID="txtDescripcion" runat="server" /></td></tr>
        <tr><td>Baja</td><td><asp:CheckBox ID="chkBaja" runat="server" /></td></tr>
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
                    <asp:LinkButton runat="server" CommandName="Descripcion" OnClick="OrdenarPor" Text="Descripción" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:TextBox ID="txtDescripcion" runat="server" ReadOnly="true" Text='<%# Eval("Descripcion") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="Baja" OnClick="OrdenarPor" Text="Baja" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:CheckBox ID="chkBaja" runat="server" Enabled="false" Checked='<%# Eval("Baja") %>' />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</asp:Content>
