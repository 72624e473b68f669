<%@ Page Language="C#" Inherits="BuscarEdificio" MasterPageFile="~/MasterPage.master" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagPrefix="uc" TagName="Toolbar" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <uc:Toolbar ID="ToolbarBusqueda" runat="server" />
    <p>
        Nombre <asp:TextBox ID="txtNombre" runat="server" />
        País <asp:DropDownList ID="cboPais" runat="server" />
        Zona horaria <asp:DropDownList ID="cboZonaHoraria" runat="server" />
        <asp:CheckBox ID="chkBaja" runat="server" Text="Baja" />
    </p>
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
                <ItemTemplate>
                    <asp:TextBox ID="txtDescripcion" runat="server" ReadOnly="true" Text='<%# Eval("Descripcion") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="Direccion" OnClick="OrdenarPor" Text="Dirección" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:TextBox ID="txtDireccion" runat="server" ReadOnly="true" Text='<%# Eval("Direccion") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="IdPais" OnClick="OrdenarPor" Text="País" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:TextBox ID="txtIdPais" runat="server" ReadOnly="true" Visible="false" Text='<%# Eval("IdPais") %>' />
                    <asp:TextBox ID="txtDescPais" runat="server" ReadOnly="true" Text='<%# Eval("IdPais") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="ZonaHoraria" OnClick="OrdenarPor" Text="Zona horaria" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:TextBox ID="txtZonaHoraria" runat="server" ReadOnly="true" Text='<%# Eval("ZonaHoraria") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton runat="server" CommandName="Baja" OnClick="OrdenarPor" Text="Baja" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:CheckBox ID="chkFilaBaja" runat="server" Enabled="false" Checked='<%# Eval("Baja") %>' />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</asp:Content>
