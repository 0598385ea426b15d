/// <summary>
/// Reports fixed counts: five metadata types and one effect helper.
/// </summary>
public class SmartServicesUtility
{
  public static uint GetMetadataTypesCount() => 5;
  public static uint GetEffectHelpersCount() => 1;
}
