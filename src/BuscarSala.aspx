<%@ Page Language="C#" Inherits="BuscarSala" MasterPageFile="~/MasterPage.master" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagPrefix="uc" TagName="Toolbar" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
<uc:Toolbar ID="ToolbarBusqueda" runat="server" />
<p>
    Nombre <asp:TextBox ID="txtSala" runat="server" />
    País <asp:DropDownList ID="cboPais" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboPais_SelectedIndexChanged" />
    Edificio <asp:DropDownList ID="cboEdificio" runat="server" />
    Tipo de sala <asp:DropDownList ID="cboTipoSala" runat="server">
        <asp:ListItem Value="" Text="Todos" />
        <asp:ListItem Value="N" Text="Normal" />
        <asp:ListItem Value="F" Text="Formación" />
        <asp:ListItem Value="E" Text="Especial" />
    </asp:DropDownList>
    Tipo de recurso <asp:DropDownList ID="cboTipoRecurso" runat="server" />
    Equipamiento <asp:DropDownList ID="cboVideoAudio" runat="server">
        <asp:ListItem Value="" Text="Todos" />
        <asp:ListItem Value="v" Text="Vídeo" />
        <asp:ListItem Value="a" Text="Audiovisual" />
    </asp:DropDownList>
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
                <asp:LinkButton runat="server" CommandName="Edificio" OnClick="OrdenarPor" Text="Edificio" />
            </HeaderTemplate>
            <ItemTemplate>
                <asp:TextBox ID="txtEdificio" runat="server" ReadOnly="true" Text='<%# Eval("Edificio") %>' />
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
                <asp:LinkButton runat="server" CommandName="TipoSala" OnClick="OrdenarPor" Text="Tipo" />
            </HeaderTemplate>
            <ItemTemplate>
                <asp:TextBox ID="txtTipoSala" runat="server" ReadOnly="true" Text='<%# Eval("TipoSala") %>' />
            </ItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField>
            <HeaderTemplate>
                <asp:LinkButton runat="server" CommandName="Video" OnClick="OrdenarPor" Text="Vídeo" />
            </HeaderTemplate>
            <ItemTemplate>
                <asp:CheckBox ID="chkVideo" runat="server" Enabled="false" Checked='<%# Eval("Video") %>' />
            </ItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField>
            <HeaderTemplate>
                <asp:LinkButton runat="server" CommandName="Audiovisual" OnClick="OrdenarPor" Text="Audiovisual" />
            </HeaderTemplate>
            <ItemTemplate>
                <asp:CheckBox ID="chkAudiovisual" runat="server" Enabled="false" Checked='<%# Eval("Audiovisual") %>' />
            </ItemTemplate>
        </asp:TemplateField>
    </Columns>
</asp:GridView>
</asp:Content>
