/*
 * Builds the list of medals the client player earned in a battle, looking each medal up in master
 * data by its id string. Sakasama and Practice modes earn nothing. Five top medals require the
 * player to strictly beat every other player on one stat and also reach a minimum. Tiered medals
 * use non-overlapping ranges, so at most one tier per stat applies, and a few single-condition
 * medals follow. The list ends sorted by medal exp, highest first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
    public class MedalJudger
    {
        public static List<MedalDataParam> GetResultMedalList(IResultInfo info)
        {
            var getMedalList = new List<MedalDataParam>();
            // Both checks read the user's current mode selection, not anything stored in the
            // result.
            if (UserData.XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.Sakasama)
            {
                return getMedalList;
            }
            if (UserData.XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.Practice)
            {
                return getMedalList;
            }

            // Ids without master data are dropped, so a medal missing from the table never appears
            // in the list.
            Action<string> AddMedal = (medaiID) =>
            {
                MedalDataParam medalData = MasterDataManager.GetInstance().Medal.GetMedalData(medaiID);
                if (medalData != null)
                {
                    getMedalList.Add(medalData);
                }
            };


            // ListIndexClientPlayer indexes ResultPlayerInfoList; an out-of-range value throws
            // here.
            IResultPlayerInfo myResultInfo = info.ResultPlayerInfoList[info.ListIndexClientPlayer];
            // トップガン
            {
                bool isMax = true;
                for (int i = 0; i < info.ResultPlayerInfoList.Count; i++)
                {
                    if (i != info.ListIndexClientPlayer)
                    {
                        var otherResultInfo = info.ResultPlayerInfoList[i];
                        // Strictly greater is required: a tie with any other player, e.g. 5 kills
                        // against another 5, denies the medal. With no other players, the loop
                        // finds nothing and only the minimum applies.
                        if (myResultInfo.KillGetterCount <= otherResultInfo.KillGetterCount)
                        {
                            isMax = false;
                            break;
                        }
                    }
                }
                //キル数が4以上
                if (myResultInfo.KillGetterCount < 4)
                {
                    isMax = false;
                }
                // For example, 5 kills against others' 4 and 3 passes both checks, while 3 kills
                // against others' 1 still fails the minimum of 4.
                if (isMax)
                {
                    AddMedal("トップガン");
                }
            }
            //ベストチェイン
            {
                bool isMax = true;
                for (int i = 0; i < info.ResultPlayerInfoList.Count; i++)
                {
                    if (i != info.ListIndexClientPlayer)
                    {
                        var otherResultInfo = info.ResultPlayerInfoList[i];
                        if (myResultInfo.ChainCount <= otherResultInfo.ChainCount)
                        {
                            isMax = false;
                            break;
                        }
                    }
                }
                //15いじょう
                if (myResultInfo.ChainCount < 15)
                {
                    isMax = false;
                }
                if (isMax)
                {
                    AddMedal("ベストチェイン");
                }
            }
            //ジュウデンマスター
            {
                bool isMax = true;
                for (int i = 0; i < info.ResultPlayerInfoList.Count; i++)
                {
                    if (i != info.ListIndexClientPlayer)
                    {
                        var otherResultInfo = info.ResultPlayerInfoList[i];
                        if (myResultInfo.ChargedKeyPower <= otherResultInfo.ChargedKeyPower)
                        {
                            isMax = false;
                            break;
                        }
                    }
                }
                //40がじこう
                if (myResultInfo.ChargedKeyPower < 400)
                {
                    isMax = false;
                }
                // The 400 minimum applies to the raw value, which is 40 after the division by 10
                // used for the charge tiers below.
                if (isMax)
                {
                    AddMedal("ジュウデンマスター");
                }
            }
            //エースラン
            {
                bool isMax = true;
                for (int i = 0; i < info.ResultPlayerInfoList.Count; i++)
                {
                    if (i != info.ListIndexClientPlayer)
                    {
                        var otherResultInfo = info.ResultPlayerInfoList[i];
                        // MaxSurviveTime is compared as a raw float here, unlike the floored value
                        // used by the survive tiers below.
                        if (myResultInfo.MaxSurviveTime <= otherResultInfo.MaxSurviveTime)
                        {
                            isMax = false;
                            break;
                        }
                    }
                }
                //30がじこう
                if (myResultInfo.MaxSurviveTime < 30f)
                {
                    isMax = false;
                }
                if (isMax)
                {
                    AddMedal("エースラン");
                }
            }
            //アシストキング
            {
                bool isMax = true;
                for (int i = 0; i < info.ResultPlayerInfoList.Count; i++)
                {
                    if (i != info.ListIndexClientPlayer)
                    {
                        var otherResultInfo = info.ResultPlayerInfoList[i];
                        if (myResultInfo.AssistKillCount <= otherResultInfo.AssistKillCount)
                        {
                            isMax = false;
                            break;
                        }
                    }
                }
                //60がじこう
                if (myResultInfo.AssistKillCount < 60)
                {
                    isMax = false;
                }
                if (isMax)
                {
                    AddMedal("アシストキング");
                }
            }



            //狩人
            if (myResultInfo.KillGetterCount >= 3 && myResultInfo.KillGetterCount <= 5)
            {
                // Kill tiers 3–5, 6–7, 8–9 and 10+ do not overlap, so at most one applies; fewer
                // than 3 kills earns none.
                AddMedal("狩人");
            }
            //捕食者
            if (myResultInfo.KillGetterCount >= 6 && myResultInfo.KillGetterCount <= 7)
            {
                AddMedal("捕食者");
            }
            //撃墜師
            if (myResultInfo.KillGetterCount >= 8 && myResultInfo.KillGetterCount <= 9)
            {
                AddMedal("撃墜師");
            }
            //鬼神
            if (myResultInfo.KillGetterCount >= 10)
            {
                AddMedal("鬼神");
            }

            //繋ぎ人
            if (myResultInfo.ChainCount >= 15 && myResultInfo.ChainCount <= 19)
            {
                AddMedal("繋ぎ人");
            }
            //結合者
            if (myResultInfo.ChainCount >= 20 && myResultInfo.ChainCount <= 24)
            {
                AddMedal("結合者");
            }
            //連結師
            if (myResultInfo.ChainCount >= 25 && myResultInfo.ChainCount <= 29)
            {
                AddMedal("連結師");
            }
            //鎖神
            if (myResultInfo.ChainCount >= 30)
            {
                AddMedal("鎖神");
            }

            //収集人
            var chargeCount = myResultInfo.ChargedKeyPower / 10;
            // Integer division drops the last digit: 395 becomes 39 and falls in the 30–39 tier,
            // while 400 becomes 40 and moves to the next tier.
            if (chargeCount >= 30 && chargeCount < 40)
            {
                AddMedal("収集人");
            }
            //解錠者
            if (chargeCount >= 40 && chargeCount < 60)
            {
                AddMedal("解錠者");
            }
            //開錠師
            if (chargeCount >= 60 && chargeCount < 80)
            {
                AddMedal("開錠師");
            }
            //鍵神
            if (chargeCount >= 80)
            {
                AddMedal("鍵神");
            }

            //追われびと
            var elacpseTime = Mathf.FloorToInt(myResultInfo.MaxSurviveTime);
            // Flooring first means 59.9 seconds counts as 59 and earns this tier, not the 60–99
            // one.
            if (elacpseTime >= 30 && elacpseTime <= 59)
            {
                AddMedal("追われ人");
            }
            //逃走者
            if (elacpseTime >= 60 && elacpseTime <= 99)
            {
                AddMedal("逃走者");
            }
            //回避師
            if (elacpseTime >= 100 && elacpseTime <= 149)
            {
                AddMedal("回避師");
            }
            //逃神
            if (elacpseTime >= 150)
            {
                AddMedal("逃神");
            }
            //巧者
            if (myResultInfo.KillGetterCount > myResultInfo.DownCount)
            {
                // Needs strictly more kills than downs, so 0 kills with 0 downs does not qualify.
                AddMedal("巧者");
            }
            //帰還
            if (info.FirstEscapeEntryNumber == info.ListIndexClientPlayer)
            {
                // Compares an entry number with ListIndexClientPlayer; ResultInfo.ClientFix stores
                // the client's entry number in that property, so both use the same numbering.
                AddMedal("帰還");
            }

            //番人
            if (myResultInfo.MaxStealKeyPower >= 45)
            {
                // Depends only on the client's own maximum, not on other players.
                AddMedal("番人");
            }
            Debug.Log(string.Format("myResultInfo.MaxStealKeyPower:{0}", myResultInfo.MaxStealKeyPower));
            //壊し屋
            if (myResultInfo.ShutterDestroyedCount >= 8)
            {
                AddMedal("壊し屋");
            }
            //超人
            if (myResultInfo.DownCount == 0)
            {
                // Awarded whenever the client had no downs, independent of the other medals.
                AddMedal("超人");
            }
            //てつだいびと
            var assistCount = myResultInfo.AssistKillCount;
            // AssistKillCount is compared raw here, while the status view divides it by 10, so the
            // threshold of 30 appears as 3.0 there.
            if (assistCount >= 30 && assistCount <= 59)
            {
                AddMedal("手伝い人");
            }
            //協力者
            if (assistCount >= 60 && assistCount <= 99)
            {
                AddMedal("協力者");
            }
            //補助師
            if (assistCount >= 100 && assistCount <= 149)
            {
                AddMedal("補助師");
            }
            //協神
            if (assistCount >= 150)
            {
                AddMedal("協神");
            }
            getMedalList.Sort((MedalDataParam a, MedalDataParam b) =>
            {
                // Subtraction orders the list by exp, descending; medals with equal exp have no
                // guaranteed order.
                return b.exp - a.exp;
            });
            return getMedalList;
        }

    }

    
}
