/*
 * A name and value pair of strings, implemented by AdditionalFieldData.
 */
using System;

namespace Sage.PL.Manufacturing.Common.Interfaces
{
    public interface IAdditionalField
    {
        String Nazwa { get; set; }
        String Wartosc { get; set; }
    }
}
