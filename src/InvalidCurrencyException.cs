/*
 * Exception type thrown by Money when currencies differ or no converter is set; it offers the
 * standard message, inner-exception and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Rendazo.DalraNex.Services
{
  [Serializable]
  public class InvalidCurrencyException : Exception
  {
    public InvalidCurrencyException()
    {
    }

    public InvalidCurrencyException(string message)
      : base(message)
    {
    }

    public InvalidCurrencyException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    protected InvalidCurrencyException(SerializationInfo serializationInfo, StreamingContext streamingContext)
      : base(serializationInfo, streamingContext)
    {
    }
  }
}
