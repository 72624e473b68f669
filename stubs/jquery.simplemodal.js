// Sustituto de jQuery SimpleModal (el plugin $.modal, que ningún registro sirve aquí), con solo lo que
// llaman las páginas: $.modal(contenido) muestra el contenido (la página de un iframe) en una capa sobre
// la página y $.modal.close() la quita. El sitio lo sirve como Includes/jquery.simplemodal.js.
(function ($) {
    $.modal = function (contenido) {
        $.modal.close();
        $('<div id="simplemodal-overlay"></div>').css({ position: 'fixed', top: 0, left: 0, width: '100%', height: '100%', background: '#000', opacity: 0.5, zIndex: 1000 }).appendTo('body');
        $('<div id="simplemodal-container"></div>').css({ position: 'fixed', top: '10%', left: '10%', width: '80%', height: '80%', background: '#fff', zIndex: 1001 }).append(contenido).appendTo('body');
    };
    $.modal.close = function () {
        $('#simplemodal-overlay, #simplemodal-container').remove();
    };
})(jQuery);
