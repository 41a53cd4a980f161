/*
 * ShogoParam holds one shogo record with a name per visual type, and ShogoModel queries the master
 * list of them. Lookups by id fall back to the NONE_SHOGO_ID record, the initial entry is found by
 * action type, possession filters consult UserPossessionData lazily, and GetReachShogo collects
 * every record whose count threshold has been reached for a given action, target and string.
 */
using ChaseGame.UserData;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChaseGame
{
    [Serializable]
    public class ShogoParam
    {
        public int  id ;
        public int sortID ;
        public ShogoVisualType  visualType ;
        public ShogoActionType  actionType;
        public string  infoText ;
        public int times;
        public int  targetID;
        public string targetStr;
        public string targetIconPathStr;
        public string[] _name;
        public string name
        {
            // _name is indexed by visualType's numeric value, so the array must be long enough for
            // every visual type used.
            get { return _name[(int)visualType];}
        }
        public string GetColorString(ShogoVisualType type)
        {
            // Falls back to the record's own visual-type name when the requested index is past the
            // array end; e.g. with two names and type value 2 it returns name.
            if (_name.Length <= (int)type)
            {
                return name;
            }
            return _name[(int)type];
        }
    }

    public class ShogoModel : MasterModelBase<ShogoParam>
    {
        public const int NONE_SHOGO_ID = 1;

        public ShogoParam GetShogoData(int shogoID)
        {
            // Unknown ids fall back to the NONE_SHOGO_ID record; if that is also absent the result
            // is null.
            ShogoParam shogoParam = param.FirstOrDefault(x => x.id == shogoID) ?? param.FirstOrDefault(x => x.id == NONE_SHOGO_ID);
            return shogoParam;
        }

        public int GetInitialId()
        {
            // The first record with actionType Initial wins; if none exists, an error is logged
            // and the none id is returned instead.
            var initialParam = param.Find(_item => _item.actionType == ShogoActionType.Initial);
            if (initialParam == null)
            {
                Debug.LogError("初期称号IDがみつからない");
                return NONE_SHOGO_ID;
            }
            return initialParam.id;
        }

        public IEnumerable<ShogoParam> WherePossession(UserPossessionData data)
        {
            // Deferred: possession is checked against data when the result is enumerated, not when
            // this is called.
            return param.Where(x => data.GetShogoPossession(x.id));
        }

        public IEnumerable<ShogoParam> WhereNewPossession(UserPossessionData data)
        {
            // New records are always a subset of possessed ones, since the new-flag filter runs
            // after the possession filter.
            return WherePossession(data).Where(x => data.IsShogoNew(x.id));
        }

        public List<ShogoParam> MatchShogoActionType(ShogoActionType type)
        {
            var ret = param.FindAll(x => x.actionType == type);
            return ret ?? new List<ShogoParam>();
        }

        public List<ShogoParam> GetReachShogo(ShogoActionType type, int charaId, int times, string str = "")
        {
            // Returns every threshold already met: with times 10, records needing 5 and 10 match
            // but one needing 11 does not; targetStr must equal str exactly, so the default empty
            // string only matches records with an empty targetStr.
            var ret = param.FindAll(x => x.actionType == type && x.targetID == charaId && x.times <= times && x.targetStr == str);
            return ret ?? new List<ShogoParam>();
        }

    }
}
