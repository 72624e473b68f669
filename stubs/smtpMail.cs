// Sustituye a Ralsara.Email (librería corporativa de correo de Ralsara): entrega el mensaje a
// System.Net.Mail.SmtpClient (el <system.net><mailSettings> del Web.config puede desviarlo a una carpeta).
using System.Net;
using System.Net.Mail;

namespace Ralsara.Email
{
    /// <summary>Correo HTML enviado por SMTP con las credenciales dadas.</summary>
    public class smtpMail
    {
        private readonly string usuario;
        private readonly string password;
        private readonly string servidor;

        /// <summary>Prepara un correo para el servidor SMTP dado.</summary>
        public smtpMail(string usuario, string password, string servidor)
        {
            this.usuario = usuario;
            this.password = password;
            this.servidor = servidor;
            To = new MailAddressCollection();
        }

        /// <summary>Destinatarios.</summary>
        public MailAddressCollection To { get; private set; }

        /// <summary>Remitente.</summary>
        public MailAddress From { get; set; }

        /// <summary>Asunto.</summary>
        public string Subject { get; set; }

        /// <summary>Cuerpo (HTML).</summary>
        public string Body { get; set; }

        /// <summary>Envía el correo.</summary>
        public void SendMail()
        {
            using (MailMessage mensaje = new MailMessage())
            using (SmtpClient cliente = string.IsNullOrEmpty(servidor) ? new SmtpClient() : new SmtpClient(servidor))
            {
                mensaje.From = From;
                foreach (MailAddress destino in To)
                {
                    mensaje.To.Add(destino);
                }
                mensaje.Subject = Subject;
                mensaje.Body = Body;
                mensaje.IsBodyHtml = true;
                if (!string.IsNullOrEmpty(usuario))
                {
                    cliente.Credentials = new NetworkCredential(usuario, password);
                }
                cliente.Send(mensaje);
            }
        }
    }
}
