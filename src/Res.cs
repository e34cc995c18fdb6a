using UnityEngine;

/// <summary>
/// Values are trigger keys; changing one renames the key, so data and subscriptions using the old
/// string stop matching.
/// </summary>
public class Res  // only links strings - but compile time exceptions if string unvailable
{
    public const string fuel = "fuel";
    public const string dropScanner = "drop_scanner"; // Информация об сумме ресурсов дропа

    public const string missles = "missles";
    public const string antimatter = "antimatter";

    public const string rareMaterials = "rare_materials";
    public const string transuranicMaterials = "transuranic";
    public const string biologicalMaterials = "bio_materials";
    public const string artificalMaterials = "artifical_materials";
    public const string infoSourceMaterials = "info_source_materials";
}
