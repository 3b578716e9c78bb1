/*
 * Four enumerations classify a document, the process platform, the product and the worksharing
 * mode; in each, Unknown is the last and highest value.
 */
namespace NormeBex
{
    public enum DocumentType
    {
        Project = 0,
        Family = 1,
        ProjectTemplate = 2,
        FamilyTemplate = 3,
        Unknown = 4,
    }

    public enum PlatformType
    {
        x86 = 0,
        x64 = 1,
        Unknown = 2,
    }

    public enum ProductType
    {
        Architecture = 0,
        Structure = 1,
        MEP = 2,
        Unknown = 3,
    }

    public enum WorkSharingMode
    {
        NotEnabled = 0,
        Local = 1,
        Central = 2,
        Unknown = 3,
    }
}
