// The rules of combat that the fights rest on, on the game's own classes with the game's
// data loaded by the start: the cards a side draws and burns, and the computer's choice of cards.
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Mmaf;
using Xunit;

namespace Mmaf.Tests
{
    public class AiTests
    {
        private const string Save = "{\"user\":{\"id\":\"seed-user\",\"username\":\"Seeder\",\"active\":\"f1\",\"tutorial\":{\"persistence\":10,\"complete\":true}},"
                                  + "\"fighters\":[{\"f1\":{\"state\":{\"id\":\"f1\",\"u\":\"seed-user\",\"loc\":\"loc1\",\"di\":[2]},\"team\":{\"id\":\"tm1\"}}}]}";

        /// <summary>A side in a fight with the basic cards in its deck, drawing from it, on offence.</summary>
        private static CombatAi Side(int stamina)
        {
            var fighter = new Fighter(GameState.Fighter);
            fighter.Initialise(Data.Instance.Skills.GetSkills(Discipline.Basic));
            fighter.SetStamina(stamina);
            var side = new CombatAi();
            side.Initialise(fighter);
            side.SetDraw(DrawType.Deck);
            side.SetState(Category.Offence);
            return side;
        }

        [Fact]
        public void TheCardsPlayedStayBurntForTheRestOfTheFight()
        {
            TestGame.Start(save: Save);
            CombatAi side = Side(10);
            int deck = side.Fighter.Deck.Count;

            List<Skill> first = side.GetSkills(false);
            side.BurnCards(first.Take(2).ToList());
            Assert.Equal(2, side.BurnCount);

            side.BurnCards(side.GetSkills(false).Take(1).ToList());

            // The deck count shown to the player: 3 of the deck's cards are gone, the deck is whole.
            Assert.Equal(3, side.BurnCount);
            Assert.Equal(deck, side.Fighter.Deck.Count);
        }

        [Fact]
        public void TheComputerKeepsBlockingWhileABlockStillLeavesItHurt()
        {
            TestGame.Start(save: Save);
            List<Skill> Cards(params string[] ids) => ids.Select(id => Skill.Clone(Data.Instance.Skills.GetSkill(id))).ToList();
            var picks = new List<int>();
            for (int i = 0; i < 30; i++)
            {
                // The computer (20 health, 3 stamina) defends with blocks of 2, 1 and 1 against
                // attacks of 12, 11 and 10 from a player left with 8 health.
                var fighter = new Fighter(GameState.Fighter);
                fighter.Initialise(new List<Skill>());
                var computer = (CalculatingAi)Data.Instance.Combat.CreateComputerAi(AiType.Calculating, fighter);
                computer.Fighter.SetHealth(20);
                computer.Fighter.SetStamina(3);
                computer.SetState(Category.Defence);
                computer.SetSkills(Cards("m6", "m7", "m8"));
                CombatAi player = Side(10);
                player.Fighter.SetHealth(8);
                player.SetSkills(Cards("m3", "m4", "m5"));
                computer.SetOpponent(player);
                player.SetOpponent(computer);

                picks.Add(computer.ChooseMoves().Count);
            }

            // Healthy enough to press its advantage, it may block nothing; but after one block
            // that still lets 10 through it is at half health and no longer ahead: it blocks on.
            Assert.DoesNotContain(1, picks);
            Assert.All(picks, p => Assert.InRange(p, 0, 3));
        }

        [Fact]
        public void AnAttackIntoABiggerBlockLeavesThePlayersHealthAsItWas()
        {
            TestGame.Start(save: Save);
            List<Skill> Cards(params string[] ids) => ids.Select(id => Skill.Clone(Data.Instance.Skills.GetSkill(id))).ToList();
            // The computer (3 stamina) attacks with 5, 10 and 12 into blocks of 12 and 1 from a
            // player left with 4 health: the 5 into the 12 takes nothing, and the player still at
            // 4 is finished by the first card that gets past what is left of the blocks, the 10.
            var fighter = new Fighter(GameState.Fighter);
            fighter.Initialise(new List<Skill>());
            var computer = (CalculatingAi)Data.Instance.Combat.CreateComputerAi(AiType.Calculating, fighter);
            computer.Fighter.SetStamina(3);
            computer.SetState(Category.Offence);
            computer.SetSkills(Cards("m1", "m5", "m3"));
            CombatAi player = Side(10);
            player.Fighter.SetHealth(4);
            player.SetState(Category.Defence);
            List<Skill> blocks = Cards("m6", "m7");
            blocks[0].ChangeValueModifier(10);
            player.SetSkills(blocks);
            computer.SetOpponent(player);
            player.SetOpponent(computer);

            Assert.Equal(new[] { "m1", "m5" }, computer.ChooseMoves().Select(s => s.Id));
        }

        [Fact]
        public void AnAttackThatBeatsABlockIsWorthWhatGetsPastIt()
        {
            TestGame.Start(save: Save);
            // An attack of 12 against a block of 2: at best it wins and deals 10.
            var best = new AiBestResult(Skill.Clone(Data.Instance.Skills.GetSkill("m3")), new List<Skill> { Skill.Clone(Data.Instance.Skills.GetSkill("m6")) });
            best.Evaluate();
            Assert.True(best.Won);
            Assert.Equal(10, best.Damage);
        }
    }
}
