namespace Misalio.Resources
{
    /// <summary>Marks the assembly that embeds the app's images, sounds, fonts and pages.</summary>
    public class MisalioResourceAssemblyType
    {
    }
}
