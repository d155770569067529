/*
 * Plain implementation of IAdditionalField. ProductClassification creates one per result column,
 * and DisplayName gives the value property its caption wherever property descriptors are read.
 */
using System;
using System.ComponentModel;
using Sage.PL.Manufacturing.Common.Interfaces;
namespace Sage.PL.Manufacturing.Common.Services.AdditionalField
{
    public class AdditionalFieldData : IAdditionalField
    {
        public AdditionalFieldData() { }

        public AdditionalFieldData(String name, String value)
        {
            this.Nazwa = name;
            this.Wartosc = value;
        }

        public String Nazwa { get; set; }
        [DisplayName("Wartość")]
        public String Wartosc { get; set; }
    }
}
