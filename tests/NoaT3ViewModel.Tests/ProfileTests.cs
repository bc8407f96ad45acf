/*
 * Checks two list rules. First, Sort must order NoaT3Profile items by ProfileNameLocal into a new
 * collection, stably, and must return an empty collection itself. Second, LINQ Except over Profile
 * must treat fresh copies with a listed ProfileId as already listed.
 */
using Ixtelin.Synapse3.Contract.Common;
using Ixtelin.Synapse3.NoaT3Model;
using Ixtelin.Synapse3.NoaT3ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;

namespace NoaT3ViewModel.Tests
{
    public class ProfileTests
    {
        private static NoaT3Profile Listed(string name)
        {
            return new NoaT3Profile(new Profile { ProfileId = Guid.NewGuid(), Name = name });
        }

        [Fact]
        public void SortOrdersByLocalNameIntoANewCollectionKeepingTheOrderOfEqualNames()
        {
            var firstGame = Listed("Game");
            var music = Listed("Music");
            var secondGame = Listed("Game");
            var chat = Listed("Chat");
            // The equal names are split up, so the result shows stability: firstGame must stay
            // ahead of secondGame.
            var list = new ObservableCollection<NoaT3Profile> { music, firstGame, chat, secondGame };

            var sorted = list.Sort();

            Assert.Equal(new[] { chat, firstGame, secondGame, music }, sorted);
            Assert.NotSame(list, sorted);
            // The input keeps its order, so Sort does not reorder in place.
            Assert.Equal(new[] { music, firstGame, chat, secondGame }, list);
        }

        [Fact]
        public void SortHandsBackAnEmptyCollectionAsItIs()
        {
            var empty = new ObservableCollection<NoaT3Profile>();

            Assert.Same(empty, empty.Sort());
        }

        [Fact]
        public void ExceptOverFreshCopiesKeepsOnlyProfilesNotYetListed()
        {
            var listed = new Profile { ProfileId = Guid.NewGuid(), Name = "Game" };
            // This is a separate instance with the same id; Profile.Equals and GetHashCode use
            // only ProfileId, so Except drops it.
            var sameAsListed = new Profile { ProfileId = listed.ProfileId, Name = "Game" };
            var added = new Profile { ProfileId = Guid.NewGuid(), Name = "Music" };

            var toAdd = new[] { sameAsListed, added }.Except(new[] { listed }).ToList();

            Assert.Equal(new[] { added }, toAdd);
        }
    }
}
