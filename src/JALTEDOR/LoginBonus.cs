/*
 * Immutable data for a login bonus campaign: a sheet with an identifier, title, date range, left
 * and right character poses and a list of bonus entries, each holding an item identifier and a
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;

namespace JALTEDOR
{
    public class LoginBonusSheet: IIdentifier<string>
    {
        private List<LoginBonus> _contents;

        public string Identifier { get;}

        public string Title { get; }

        public IEnumerable<LoginBonus> Contents => _contents ?? Enumerable.Empty<LoginBonus>();

        public DateTimeOffset BeginDate { get; }

        public DateTimeOffset EndDate { get; }

        public CharacterPose LeftCharacter { get; }
        public CharacterPose RigntCharcter { get; }

        public LoginBonusSheet(string identifier, string title, IEnumerable<LoginBonus> contents, DateTimeOffset beginTime, DateTimeOffset endTime, CharacterPose left, CharacterPose right)
        {
            Identifier = identifier;
            Title = title;
            // The input is copied into a list, so later changes to the caller's sequence do not
            // show here; a null input stays null and Contents then yields an empty sequence
            // instead.
            _contents = contents?.ToList();
            BeginDate = beginTime;
            EndDate = endTime;
            LeftCharacter = left;
            RigntCharcter = right;
        }
    }

    public class LoginBonus: IIdentifier<string>
    {
        public string Identifier { get; }

        public string Item { get; }

        public int Count { get; }

        public LoginBonus(string identifier, string item, int count)
        {
            this.Identifier = identifier;
            this.Item = item;
            this.Count = count;
        }
    }
}
