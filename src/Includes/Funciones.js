// Funciones de cliente de las páginas: cada una devuelve el formulario al servidor con el
// evento propio de la página en __EVENTTARGET_FNC / __EVENTARGUMENT_FNC (ExecuteEvent).
function EjecutarEvento(objetivo, argumento) {
    document.getElementById('__EVENTTARGET_FNC').value = objetivo;
    document.getElementById('__EVENTARGUMENT_FNC').value = argumento;
    document.forms[0].submit();
}
function FilaSeleccionada(i) { EjecutarEvento('filaSeleccionada', i); }
function FilaSeleccionadaMisReservas(i) { EjecutarEvento('filaSeleccionadaMisReservas', i); }
function FilaSeleccionadaMisSalas(i) { EjecutarEvento('filaSeleccionadaMisSalas', i); }
function EliminarRegistro() { EjecutarEvento('EliminarRegistro', ''); }
function ConfirmarBaja() {
    if (confirm('El registro está en uso: se dará de baja. ¿Desea continuar?')) {
        EjecutarEvento('darBaja', '');
    }
}
