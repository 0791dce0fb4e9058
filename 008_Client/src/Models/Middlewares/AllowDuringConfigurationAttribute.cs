/*
 * Marker attribute for methods or classes; it carries no data.
 */
namespace Client.Models.Middlewares;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
public class AllowDuringConfigurationAttribute : Attribute
{
}
