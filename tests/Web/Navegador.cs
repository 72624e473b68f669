/*
 * A small HTTP browser for page tests. One HttpClient shares a cookie container, so the session
 * cookie from IniciarSesion is sent with every later request. Every request goes through Enviar,
 * which follows redirects by hand and leaves the final Url, status, response and body in the
 * properties. Post rebuilds the current page's form from Html through Campos, overlays the
 * caller's fields and sends it back, like a WebForms postback. Evento and Enlace only set the
 * postback target fields before calling Post. Each call therefore acts on whatever page the
 * previous request left in Html and Url.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

namespace GRSalas.Tests.Web
{
    /// <summary>Navegador de las pruebas de páginas: cookies, redirecciones seguidas (Url, la última) y formularios
    /// devueltos con sus campos ocultos y los valores actuales de sus controles.</summary>
    public sealed class Navegador : IDisposable
    {
        /// <summary>Prefijo de los nombres de los controles del contenido de las páginas maestras.</summary>
        public const string Contenido = "ctl00$ContentPlaceHolder$";

        private readonly HttpClient cliente;

        public CookieContainer Cookies { get; } = new CookieContainer();
        /// <summary>
        /// This is the base for relative paths and, after each request, the last address reached.
        /// </summary>
        public Uri Url { get; private set; } = new Uri("http://127.0.0.1:8080/");
        public HttpStatusCode Estado { get; private set; }
        public HttpResponseMessage Respuesta { get; private set; }
        public string Html { get; private set; } = string.Empty;

        /// <summary>Html decodificado, para buscar textos.</summary>
        public string Texto => WebUtility.HtmlDecode(Html);

        public Navegador()
        {
            // Automatic redirects are off so Enviar sees each 3xx itself, records the final URL
            // and turns a redirected POST into a GET.
            cliente = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false });
            cliente.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux x86_64) Firefox/115.0");
        }

        /// <summary>
        /// Relative paths resolve against the current Url. For example, "Preferencia.aspx" after
        /// landing on /Default.aspx requests /Preferencia.aspx.
        /// </summary>
        public string Get(string url) => Enviar(new Uri(Url, url), null);

        public string Post(IDictionary<string, string> campos) => Post(null, campos);

        /// <summary>Envía el formulario actual con esos campos (null lo quita) a url (null: la actual).</summary>
        public string Post(string url, IDictionary<string, string> campos)
        {
            // Starts from the current form. A caller's key replaces the field, and a null value
            // removes it, for example to uncheck a box.
            Dictionary<string, string> datos = Campos();
            foreach (KeyValuePair<string, string> c in campos)
            {
                datos.Remove(c.Key);
                if (c.Value != null) datos[c.Key] = c.Value;
            }

            // WebUtility.UrlEncode writes spaces as '+', as browsers do for form bodies.
            string cuerpo = string.Join("&", datos.Select(d => WebUtility.UrlEncode(d.Key) + "=" + WebUtility.UrlEncode(d.Value)));
            return Enviar(url == null ? Url : new Uri(Url, url), new StringContent(cuerpo, Encoding.UTF8, "application/x-www-form-urlencoded"));
        }

        /// <summary>Evento propio de la página (__EVENTTARGET_FNC / __EVENTARGUMENT_FNC).</summary>
        public string Evento(string objetivo, string argumento, IDictionary<string, string> campos = null)
        {
            // Copies the fields so the caller's dictionary is not changed.
            var datos = new Dictionary<string, string>(campos ?? new Dictionary<string, string>());
            datos["__EVENTTARGET_FNC"] = objetivo;
            datos["__EVENTARGUMENT_FNC"] = argumento;
            return Post(datos);
        }

        /// <summary>Pulsa el enlace __doPostBack de ese texto cuyo destino contiene control.</summary>
        public string Enlace(string texto, string control = "")
        {
            // Encoded apostrophes are restored so javascript:__doPostBack('target','arg') hrefs
            // match, and group 3 is the trimmed link text. A control of "" matches any target,
            // while a given one picks, for example, the pager's "2" in grdBuscar over another "2"
            // link. First throws if nothing matches.
            Match m = Regex.Matches(Html.Replace("&#39;", "'"), @"__doPostBack\('([^']*)','([^']*)'\)""[^>]*>\s*([^<]*?)\s*</a>").Cast<Match>()
                .First(e => e.Groups[3].Value == texto && e.Groups[1].Value.Contains(control));
            return Post(new Dictionary<string, string> { ["__EVENTTARGET"] = m.Groups[1].Value, ["__EVENTARGUMENT"] = m.Groups[2].Value });
        }

        public string IniciarSesion(string correo = "admin@ralvavex.com", string passwd = "admin", string idioma = "es-ES")
        {
            // The login page is loaded first so its hidden fields go with the credentials posted
            // to /Default.aspx.
            Get("/Login.aspx");
            return Post("/Default.aspx", new Dictionary<string, string> { ["correo"] = correo, ["passwd"] = passwd, ["Idioma"] = idioma });
        }

        private string Enviar(Uri url, HttpContent contenido)
        {
            // Each pass sends, stores the response and stops on a non-3xx status, on a missing
            // Location, or once saltos reaches 10. That last response is returned even when it is
            // still a redirect.
            for (int saltos = 0; ; saltos++)
            {
                var peticion = new HttpRequestMessage(contenido == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = contenido };
                Respuesta = cliente.SendAsync(peticion).Result;
                Url = url;
                Estado = Respuesta.StatusCode;
                Html = Respuesta.Content.ReadAsStringAsync().Result;
                if ((int)Estado / 100 != 3 || Respuesta.Headers.Location == null || saltos == 10) return Html;
                // Location may be relative, so it resolves against the address just requested. The
                // body is then dropped, so the next hop is a GET.
                url = new Uri(url, Respuesta.Headers.Location);
                contenido = null;
            }
        }

        /// <summary>
        /// Rebuilds what a browser would submit. Unnamed or disabled controls are skipped. A select
        /// gives its selected option's value, else the first option's, else nothing. A textarea
        /// gives its decoded text, and a checkbox or radio counts only when checked (default "on").
        /// Buttons and file inputs are left out, so only a button the caller adds is posted. A
        /// later control with the same name overwrites an earlier one.
        /// </summary>
        public Dictionary<string, string> Campos()
        {
            var campos = new Dictionary<string, string>();
            // Singleline lets .*? span lines, and laziness stops each match at the first closing
            // tag.
            foreach (Match c in Regex.Matches(Html, @"<input\b([^>]*)>|<select\b([^>]*)>(.*?)</select>|<textarea\b([^>]*)>(.*?)</textarea>", RegexOptions.Singleline))
            {
                var a = Atributos(c.Groups[1].Value + c.Groups[2].Value + c.Groups[4].Value);
                string nombre, tipo;
                if (!a.TryGetValue("name", out nombre) || a.ContainsKey("disabled")) continue;
                a.TryGetValue("type", out tipo);
                if (c.Groups[2].Success)
                {
                    var opciones = Regex.Matches(c.Groups[3].Value, @"<option\b([^>]*)>").Cast<Match>().Select(o => Atributos(o.Groups[1].Value)).ToList();
                    var elegida = opciones.FirstOrDefault(o => o.ContainsKey("selected")) ?? opciones.FirstOrDefault();
                    if (elegida != null) campos[nombre] = Valor(elegida, "");
                }
                else if (c.Groups[4].Success) campos[nombre] = WebUtility.HtmlDecode(c.Groups[5].Value);
                else if (tipo == "checkbox" || tipo == "radio") { if (a.ContainsKey("checked")) campos[nombre] = Valor(a, "on"); }
                else if (!new[] { "submit", "button", "image", "file" }.Contains(tipo)) campos[nombre] = Valor(a, "");
            }

            return campos;
        }

        private static string Valor(Dictionary<string, string> a, string otro) => a.ContainsKey("value") ? a["value"] : otro;

        /// <summary>
        /// Attribute names are lower-cased, and for duplicates the first occurrence wins. A bare
        /// attribute such as selected or checked maps to "", which is enough for the ContainsKey
        /// tests in Campos.
        /// </summary>
        private static Dictionary<string, string> Atributos(string etiqueta) =>
            Regex.Matches(etiqueta, @"([\w:-]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'))?").Cast<Match>().GroupBy(m => m.Groups[1].Value.ToLowerInvariant())
                .ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value + g.First().Groups[3].Value));

        public void Dispose() => cliente.Dispose();
    }
}
