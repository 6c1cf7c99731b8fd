/*
 * One matchmaking rule: a rank band, event names, a range band and a timeout in seconds.
 */
using System. Collections;
using System. Collections.Generic;

public class PlayerAccountTitleDataMatchRankingRule
{

   public int RankMin;
   public int RankMax;
   public List<string> Events;
   public int RangeMin;
   public int RangeMax;
   public int TimeoutInSeconds;

}
