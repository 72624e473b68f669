<%@ Page Language="C#" Inherits="TipoRecurso" MasterPageFile="~/MasterPage.master" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagPrefix="uc" TagName="Toolbar" %>
<%@ Register Src="~/Includes/Controles/RalsaraTexto.ascx" TagPrefix="uc" TagName="RalsaraTexto" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <uc:Toolbar ID="ToolbarEdicion" runat="server" />
    <table>
        <tr><td>Código</td><td><uc:RalsaraTexto ID="txtCodigo" runat="server" /></td></tr>
        <tr><td>Baja</td><td><asp:CheckBox ID="chkBaja" runat="server" /></td></tr>
    </table>
    <asp:GridView ID="grdDescripcion" runat="server" AutoGenerateColumns="false">
        <Columns>
            <asp:TemplateField HeaderText="Idioma">
                <ItemTemplate>
                    <asp:TextBox ID="txtID_IDIOMA" runat="server" ReadOnly="true" Visible="false" Text='<%# Eval("ID_IDIOMA") %>' />
                    <asp:Label ID="lblIdioma" runat="server" Text='<%# Eval("IDIOMA.DESC_IDIOMA") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Descripción">
                <ItemTemplate>
                    <asp:TextBox ID="txtDescripcion" runat="server" MaxLength="100" Text='<%# Eval("DESC_TIPO_RECURSO") %>' />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</asp:Content>
