using ElneFen.Data;
using System;
using UnityEngine;

/// <summary>
/// One skill definition. Every enum field is parsed from its member name in the plist string.
/// </summary>
public class SkillData
{
    //skill ID
    public int ID = 0;

    //skill description
    public string description;

    //skill invoke skill
    public SkillType skillType;

    //skill target tile
    public TileKind targetTile;

    //skill target color
    public TileColorInfo targetColor;

    //skill targetnum
    public int targetNum;

    //skill invoke condition(Check Point)
    public InvokeType invokeType;

    //skill parameter
    public int skillParam;
    /// <summary>
    /// Passed through as stored. This loader gives it no meaning.
    /// </summary>
    public string skillParamString;

    //how to generate tilekind
    public TileKind tileKind;

    //how to generate tile color
    public TileColorInfo tileColor;

    //how to generate tile num
    public int tileNum;

    public string skillIcon;

    /// <summary>
    /// Enum.Parse is case-sensitive here and throws on a name that is not a member. The strings
    /// must match the enum names exactly. Numeric strings parse to that value even when it is
    /// undefined.
    /// </summary>
    public static SkillData LoadFromPlist(PList plist, int id)
    {
        return new SkillData()
        {
			ID = id,
            description = (string)plist["description"],
            skillType = (SkillType)Enum.Parse(typeof(SkillType), (string)plist["skillType"]),
            targetTile = (TileKind)Enum.Parse(typeof(TileKind), (string)plist["targetTile"]),
            targetColor = (TileColorInfo)Enum.Parse(typeof(TileColorInfo), (string)plist["targetColor"]),
            targetNum = (int)plist["targetNum"],
            invokeType = (InvokeType)Enum.Parse(typeof(InvokeType), (string)plist["invokeType"]),
            skillParam = (int)plist["skillParam"],
            skillParamString = (string)plist["skillParamString"],
            tileKind = (TileKind)Enum.Parse(typeof(TileKind),(string) plist["tileKind"]),
            tileColor = (TileColorInfo)Enum.Parse(typeof(TileColorInfo), (string)plist["tileColor"]),
            tileNum = (int)plist["tileNum"],
            skillIcon = (string)plist["skillIcon"]
        };
    }
}
