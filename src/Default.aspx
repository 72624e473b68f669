<%@ Page Language="C#" Inherits="_Default" MasterPageFile="~/MasterPage.master" Title="GRSalas" %>
<%@ Register Src="~/Includes/Controles/RalsaraTexto.ascx" TagPrefix="uc" TagName="RalsaraTexto" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
<div id="paginaPrincipal" runat="server">
    <asp:Button ID="btnNuevo" runat="server" OnClick="btnNuevo_Click" />
    <ul class="menu">
        <li id="liMisReservas" runat="server" visible="false"><a href="#misReservas"><asp:Literal ID="litInfoMisReservas" runat="server" /></a></li>
        <li id="liMisSalas" runat="server" visible="false"><a href="#misSalas"><asp:Literal ID="litInfoMisSalas" runat="server" /></a></li>
        <li id="liMisRecursos" runat="server" visible="false"><a href="#misRecursos"><asp:Literal ID="litInfoMisRecursos" runat="server" /></a></li>
    </ul>
    <div id="divMensajeSinDatos" runat="server" visible="false">No tiene reservas, ni reservas pendientes en sus salas, ni recursos que gestionar.</div>
    <div id="misReservas">
        <asp:GridView ID="grdMisReservas" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
            OnRowDataBound="grdMisReservas_RowDataBound" OnPageIndexChanging="grdMisReservas_PageIndexChanging">
            <Columns>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="IdReserva" OnClick="OrdenarPor" Text="Reserva" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtReserva" runat="server" ReadOnly="true" Text='<%# Eval("IdReserva") %>' />
                        <uc:RalsaraTexto ID="txtRepeticion" runat="server" ReadOnly="true" Visible="false" Text='<%# Eval("IdRepeticion") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Fecha" OnClick="OrdenarPor" Text="Fecha" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtFecha" runat="server" ReadOnly="true" Text='<%# Eval("Fecha") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="HoraInicio" OnClick="OrdenarPor" Text="Inicio" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtHoraInicio" runat="server" ReadOnly="true" Text='<%# Eval("HoraInicio") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="HoraFin" OnClick="OrdenarPor" Text="Fin" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtHoraFin" runat="server" ReadOnly="true" Text='<%# Eval("HoraFin") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Asunto" OnClick="OrdenarPor" Text="Asunto" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtAsunto" runat="server" ReadOnly="true" Text='<%# Eval("Asunto") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Sala" OnClick="OrdenarPor" Text="Sala" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtSala" runat="server" ReadOnly="true" Text='<%# Eval("Sala") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Edificio" OnClick="OrdenarPor" Text="Edificio" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtEdificio" runat="server" ReadOnly="true" Text='<%# Eval("Edificio") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="IdPais" OnClick="OrdenarPor" Text="País" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtIdPais" runat="server" ReadOnly="true" Visible="false" Text='<%# Eval("IdPais") %>' />
                        <uc:RalsaraTexto ID="txtDescPais" runat="server" ReadOnly="true" Text='<%# Eval("IdPais") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Estado" OnClick="OrdenarPor" Text="Estado" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtEstado" runat="server" ReadOnly="true" Text='<%# Eval("Estado") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="ResponsableSala" OnClick="OrdenarPor" Text="Responsable" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtResponsableSala" runat="server" ReadOnly="true" Text='<%# Eval("ResponsableSala") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </div>
    <div id="misSalas">
    <div id="divMisSalas" runat="server">
        <asp:GridView ID="grdMisSalas" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
            OnRowDataBound="grdMisSalas_RowDataBound" OnPageIndexChanging="grdMisSalas_PageIndexChanging">
            <Columns>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="IdReserva" OnClick="MisSalasOrdenarPor" Text="Reserva" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtReserva" runat="server" ReadOnly="true" Text='<%# Eval("IdReserva") %>' />
                        <uc:RalsaraTexto ID="txtRepeticion" runat="server" ReadOnly="true" Visible="false" Text='<%# Eval("IdRepeticion") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Fecha" OnClick="MisSalasOrdenarPor" Text="Fecha" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtFecha" runat="server" ReadOnly="true" Text='<%# Eval("Fecha") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="HoraInicio" OnClick="MisSalasOrdenarPor" Text="Inicio" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtHoraInicio" runat="server" ReadOnly="true" Text='<%# Eval("HoraInicio") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="HoraFin" OnClick="MisSalasOrdenarPor" Text="Fin" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtHoraFin" runat="server" ReadOnly="true" Text='<%# Eval("HoraFin") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Asunto" OnClick="MisSalasOrdenarPor" Text="Asunto" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtAsunto" runat="server" ReadOnly="true" Text='<%# Eval("Asunto") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Sala" OnClick="MisSalasOrdenarPor" Text="Sala" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtSala" runat="server" ReadOnly="true" Text='<%# Eval("Sala") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Edificio" OnClick="MisSalasOrdenarPor" Text="Edificio" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtEdificio" runat="server" ReadOnly="true" Text='<%# Eval("Edificio") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="IdPais" OnClick="MisSalasOrdenarPor" Text="País" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtIdPais" runat="server" ReadOnly="true" Visible="false" Text='<%# Eval("IdPais") %>' />
                        <uc:RalsaraTexto ID="txtDescPais" runat="server" ReadOnly="true" Text='<%# Eval("IdPais") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:Label runat="server" Text="Sel." />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkSeleccionar" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <input type="button" id="btnAprobarMisSalas" runat="server" visible="false" value="Aprobar" onclick="EjecutarEvento('AprobarMisReservasSalas', '');" />
        <input type="button" id="btnRechazarMisSalas" runat="server" visible="false" value="Rechazar" onclick="EjecutarEvento('RechazarMisReservasSalas', '');" />
    </div>
    </div>
    <div id="misRecursos">
    <div id="divMisRecursos" runat="server">
        <asp:GridView ID="grdMisRecursos" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
            OnRowDataBound="grdMisRecursos_RowDataBound" OnPageIndexChanging="grdMisRecursos_PageIndexChanging">
            <Columns>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="IdReserva" OnClick="MisRecursosOrdenarPor" Text="Reserva" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtReserva" runat="server" ReadOnly="true" Text='<%# Eval("IdReserva") %>' />
                        <uc:RalsaraTexto ID="txtRepeticion" runat="server" ReadOnly="true" Visible="false" Text='<%# Eval("IdRepeticion") %>' />
                        <uc:RalsaraTexto ID="txtIdTipoRecurso" runat="server" ReadOnly="true" Visible="false" Text='<%# Eval("IdTipoRecurso") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Fecha" OnClick="MisRecursosOrdenarPor" Text="Fecha" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtFecha" runat="server" ReadOnly="true" Text='<%# Eval("Fecha") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="HoraInicio" OnClick="MisRecursosOrdenarPor" Text="Inicio" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtHoraInicio" runat="server" ReadOnly="true" Text='<%# Eval("HoraInicio") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="HoraFin" OnClick="MisRecursosOrdenarPor" Text="Fin" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtHoraFin" runat="server" ReadOnly="true" Text='<%# Eval("HoraFin") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Asunto" OnClick="MisRecursosOrdenarPor" Text="Asunto" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtAsunto" runat="server" ReadOnly="true" Text='<%# Eval("Asunto") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="Sala" OnClick="MisRecursosOrdenarPor" Text="Sala" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtSala" runat="server" ReadOnly="true" Text='<%# Eval("Sala") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:LinkButton runat="server" CommandName="TipoRecurso" OnClick="MisRecursosOrdenarPor" Text="Recurso" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <uc:RalsaraTexto ID="txtTipoRecurso" runat="server" ReadOnly="true" Text='<%# Eval("TipoRecurso") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:Label runat="server" Text="Sel." />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkSeleccionar" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <input type="button" id="btnAprobarMisRecursos" runat="server" visible="false" value="Gestionado" onclick="EjecutarEvento('AprobarMisReservasRecursos', '');" />
    </div>
    </div>
</div>
<div id="divAbrirSerie" runat="server" visible="false">
    <p>La reserva forma parte de una serie. ¿Qué desea abrir?</p>
    <asp:RadioButtonList ID="rdbAbrirReserva" runat="server">
        <asp:ListItem Value="1" Text="Toda la serie" />
        <asp:ListItem Value="2" Text="Solo esta reserva" Selected="True" />
    </asp:RadioButtonList>
    <asp:Button ID="btnAceptar" runat="server" Text="Aceptar" OnClick="btnAceptar_Click" />
    <asp:Button ID="btnCancelar" runat="server" Text="Cancelar" OnClick="btnCancelar_Click" />
</div>
</asp:Content>
