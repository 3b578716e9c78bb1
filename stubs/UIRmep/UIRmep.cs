// Stand-in for UIRmep, the main product's UI library: no main product runs beside this one, so the
// product in use is never RmepDralalia.
namespace UIRmep
{
    public enum EnumFiProduct { None, RmepDralalia }

    public static class PublicValues
    {
        public static EnumFiProduct ActualProduct { get; } = EnumFiProduct.None;
    }

    public static class FiPublicSpecificVersionRevit
    {
        /// <summary>The two last digits of the Revit version: "21" for Revit 2021.</summary>
        public static string sRevitVersion4NormeBex = "21";
    }
}

namespace UIRmep.Resources
{
    public static class UIDicoLanguage
    {
        public static string titleTab1Zalsaren { get { return "Zalsaren"; } }
    }
}
