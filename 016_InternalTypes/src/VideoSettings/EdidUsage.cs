/*
 * EDID usage mode, with Unknown as 0 and as the default value.
 */
namespace InternalTypes.VideoSettings
{
   public enum EdidUsage
   {
      Unknown = 0,
      Default = 1,
      Override = 2
   }
}
