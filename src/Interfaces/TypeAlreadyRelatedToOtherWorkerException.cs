using System;

namespace Rendazo.DalraNex.Services.Interfaces.Prognose
{
    /// <summary>Thrown when a second worker is added for a kind of forecast row that already has one.</summary>
    public class TypeAlreadyRelatedToOtherWorkerException : Exception
    {
    }
}
