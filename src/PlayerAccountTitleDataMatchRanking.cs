/*
 * Match ranking settings; a null Rules list is replaced by an empty one after title data arrives.
 */
using System.Collections.Generic;

public class PlayerAccountTitleDataMatchRanking
{

   public float EquipmentLevelFactor;
   public List<PlayerAccountTitleDataMatchRankingRule> Rules;

}
