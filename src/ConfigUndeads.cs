/*
 * Loads the ConfigUndeads table and indexes it by ID. Each record it hands out is wrapped in a
 * copy whose Type and DEF_MOD strings are parsed into enums.
 */
using System.Collections.Generic;

public class ConfigUndeadItem_Parse : ConfigUndeadItem
{
public UnDeadType Type_P;
public UndeadDefence DEF_MOD_P;
public ConfigUndeadItem_Parse(ConfigUndeadItem data)
{
ID = data.ID;
Name = data.Name;
Skill = data.Skill;
// If the string names no UnDeadType member, TryParse leaves Type_P at the enum's default value and
// raises no error.
System.Enum.TryParse(data.Type, out Type_P);
ATK_Range = data.ATK_Range;
Movement = data.Movement;
Hp = data.Hp;
CD_ATK = data.CD_ATK;
ATK = data.ATK;
DEF = data.DEF;
// DEF_MOD is parsed the same way, so an unrecognized value gives the default UndeadDefence.
System.Enum.TryParse(data.DEF_MOD, out DEF_MOD_P);
Energy = data.Energy;
WaveUp1_HP = data.WaveUp1_HP;
WaveUp2_DEF = data.WaveUp2_DEF;
WaveUp3_ATK = data.WaveUp3_ATK;
WaveUp4_Move = data.WaveUp4_Move;
WaveUp5_Undead = data.WaveUp5_Undead;
}
}

public class ConfigUndeads : GConfigDataTable<ConfigUndeadItem>
{
public ConfigUndeads() : base("ConfigUndeads")
{
}

protected override void OnDataLoaded()
{
this.RebuildIndexField<int>("ID");
}



/// <summary>
/// Each call builds a new wrapper, so changing the result doesn't change the table's stored record.
/// </summary>
public ConfigUndeadItem_Parse GetItem(int ID)
{
ConfigUndeadItem record = this.FindRecordByIndex("ID", ID);
if (record != null)
{
return new ConfigUndeadItem_Parse(record);
}
// Null means no record has this ID.
return null;
}

public List<ConfigUndeadItem_Parse> GetAllItems()
{
List<ConfigUndeadItem_Parse> list_undead = new List<ConfigUndeadItem_Parse>();
// Builds one new parsed wrapper per loaded record.
foreach (ConfigUndeadItem undead in records)
{
list_undead.Add(new ConfigUndeadItem_Parse(undead));
}
return list_undead;
}
}
