// Sustituye a Ralsara.ExceptionManagement (librería corporativa de gestión de excepciones de Ralsara):
// la excepción de negocio que la capa BC lanza cuando una regla no se cumple.
using System;

namespace Ralsara.ExceptionManagement
{
    /// <summary>Error de negocio: su mensaje (en español) se muestra a la persona.</summary>
    public class BusinessException : Exception
    {
        /// <summary>Crea la excepción con el mensaje dado.</summary>
        public BusinessException(string message) : base(message)
        {
        }
    }
}
