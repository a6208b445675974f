using System;

namespace Rendazo.DalraNex.Services.Interfaces.Prognose
{
    /// <summary>Thrown when cached forecast rows are read that do not cover the request.</summary>
    public class CacheDataInvalidException : Exception
    {
    }
}
