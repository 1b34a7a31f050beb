/*
 * Plays levels through the game process and checks items and interactions: pickup holds, item
 * switching, camera charge, the diary, the axe, traps, Dipsy's corpse, the ladder, the corkboard,
 * the PC and the hints. Play adds a UI dump after each bind_clear marker and returns one screen
 * per marker. A BETA start adds the debug panel, whose Inventory line the item asserts read.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The player starts at the origin facing +z; "#mouse 450 0" turns 90 degrees right, "#mouse 0 -225" looks 45
    /// degrees down. Hideouts: right the ladder, back-right the TV, left the corkboard, ahead the White's diary.
    /// MainlandDay: ahead-left a door, on the ground right a bunny in a trap, left Dipsy's corpse. MainlandVersus: behind
    /// a barricade in front of a door.
    /// </summary>
    public class ItemsTests
    {
        /// <summary>
        /// Used as a marker: its echoed line splits the output into screens.
        /// </summary>
        const string Look = "bind_clear";

        /// <summary>
        /// Loads a level (a BETA start shows the debug panel with the equipped item) and returns one screen per Look.
        /// </summary>
        static string[] Play(bool beta, string level, params string[] lines)
        {
            string[] start = { "cheats 1", "load_level " + level, "#wait 300" };
            string[] args = beta ? new[] { "--version", "1.0 BETA" } : new string[0];
            // Each Look line becomes bind_clear plus a #ui on the next line, so a UI dump follows
            // every marker.
            string output = GameProcess.Run(args, GameProcess.NewDataFolder(), start.Concat(lines).Select(l => l == Look ? Look + "\n#ui" : l).ToArray());
            // Skip(1) drops the output before the first marker, so s[0] is the first Look's screen
            // and the last part runs to the end of the output.
            return output.Split("> " + Look).Skip(1).ToArray();
        }

        [Fact]
        public void ATapOpensTheDoorAndAHoldPicksUpOnlyWhenHeldLongEnough()
        {
            // Turning 225 left (45 degrees) faces the door, which one tap opens; the next turn
            // ends 90 degrees right of the start, looking down at the bunny. A 30 hold leaves the
            // bunny there and a 70 hold takes it.
            string[] s = Play(false, "MainlandDay", "#mouse -225 0", "#wait 30", Look, "#key E", "#wait 90", Look,
                "#mouse 675 -225", "#wait 30", "#key E 30", "#wait 30", Look, "#key E 70", "#wait 30", Look);
            Assert.Contains("'InteractionText': \"[E] Basement Door\"", s[0]);
            Assert.DoesNotContain("Basement Door", s[1]);
            Assert.Contains("'InteractionText': \"[E] Bunny\"", s[2]);
            Assert.DoesNotContain("Bunny", s[3]);
        }

        [Fact]
        public void ItemsSwitchByKeysAndTheCameraDrainsAndRechargesItsCharge()
        {
            // F equips the flashlight and R the camera; 150 after one LeftButton press even
            // Charge3 is gone. A second press ends night vision, and 300 later Charge4 is back.
            // Scrolling returns to the flashlight and holding Tab opens the diary.
            string[] s = Play(true, "HideoutDay", "#key F", "#wait 60", Look, "#key R", "#wait 60", "#key LeftButton", "#wait 5", Look,
                "#wait 150", Look, "#key LeftButton", "#wait 300", Look, "#scroll 1", "#wait 60", Look, "#key Tab 60", Look);
            Assert.Contains("'Inventory': \"Flashlight; Flashlight; Normal\"", s[0]);
            Assert.DoesNotContain("CameraOverlay", s[0]);
            Assert.Contains("'Inventory': \"NightVisionCamera; NightVisionCamera; Normal\"", s[1]);
            Assert.Contains("'NVText': \"NV\"", s[1]);
            Assert.Contains("'Charge4'", s[1]);
            Assert.DoesNotContain("'Charge3'", s[2]);
            Assert.DoesNotContain("NVText", s[3]);
            Assert.Contains("'Charge4'", s[3]);
            Assert.Contains("'Inventory': \"Flashlight; Flashlight; Normal\"", s[4]);
            Assert.Contains("'DiaryObjectives': \"Take diary\\n\"", s[5]);
        }

        [Fact]
        public void ReleasingTheDiaryGivesBackTheItemHeldBefore()
        {
            // Tab is held for 60 and released, and 90 later the flashlight chosen before is back
            // in hand.
            string[] s = Play(true, "HideoutDay", "#key F", "#wait 60", "#key Tab 60", "#wait 90", Look);
            Assert.Contains("'Inventory': \"Flashlight; Flashlight; Normal\"", s[0]);
        }

        [Fact]
        public void TheAxeBreaksABarricadeInTwoSwings()
        {
            // 900 turns 180 degrees to the barricade, and 2 takes the axe; the door's prompt
            // appears only after the second swing.
            string[] s = Play(false, "MainlandVersus", "#mouse 900 0", "#key 2", "#wait 60", "#key LeftButton 60", "#wait 60", Look, "#key LeftButton 60", "#wait 60", Look);
            Assert.DoesNotContain("Basement Door", s[0]);
            Assert.Contains("'InteractionText': \"[E] Basement Door\"", s[1]);
        }

        [Fact]
        public void APlacedTrapCatchesThePlayerForSixtyFiveUntilTenSpacesAndIsPickedUpAgain()
        {
            var space = Enumerable.Repeat("#key Space", 9).ToArray();
            // The trap is placed with a 120 hold and stepped into with W 20; nine spaces leave the
            // prompt and the tenth frees the player. The catch takes 65 of 100 health, so dam 34
            // leaves 1 and dam 1 kills.
            string[] s = Play(true, "MainlandDay", new[] { "give Trap", "#wait 60", "#key LeftButton 120", "#wait 10", Look, "#key W 20", "#wait 30" }
                .Concat(space).Concat(new[] { Look, "#key Space", "#wait 30", Look, "#mouse 0 -300", "#wait 30", "#key E", "#wait 60", Look,
                    "dam 34", "#wait 10", Look, "dam 1", "#wait 60", Look }).ToArray());
            Assert.Contains("'Inventory': \"EmptyHands; EmptyHands; Normal\"", s[0]);
            Assert.Contains("'ButtonPress': \"[SPACE]\"", s[1]);
            Assert.DoesNotContain("[SPACE]", s[2]);
            Assert.Contains("'Inventory': \"TrapInv; TrapInv; Normal\"", s[3]);
            Assert.DoesNotContain("YOU ARE DEAD", s[4]);
            Assert.Contains("YOU ARE DEAD", s[5]);
        }

        [Fact]
        public void DuskHasATrapToTakeAnArmedOneThatRefusesAndACheapOneThatBreaks()
        {
            // The three traps lie 45 degrees right and down, then 45 left, then 90 left; the first
            // is taken, the second refuses and the third breaks.
            string[] s = Play(true, "MainlandDusk", "#mouse 225 -225", "#wait 30", "#key E", "#wait 60", Look, "#mouse -450 0", "#wait 30", "#key E",
                "#wait 60", Look, "#mouse -225 0", "#wait 30", "#key E", "#wait 60", Look);
            Assert.Contains("'Inventory': \"TrapInv; TrapInv; Normal\"", s[0]);
            Assert.Contains("'DialogueText': \"This one is set", s[1]);
            Assert.Contains("'DialogueText': \"Cheap junk.", s[2]);
            Assert.DoesNotContain("Bear trap", s[2]);
        }

        [Fact]
        public void ABunnyPlacedOnDipsysCorpseEndsItsUse()
        {
            // The corpse shows no [E] until a bunny is held. The bunny is 180 degrees round and is
            // taken with a 70 hold; then E on the corpse removes its prompt.
            string[] s = Play(false, "MainlandDay", "#mouse -450 -225", "#wait 40", Look, "#mouse 900 0", "#wait 30", "#key E 70",
                "#mouse -900 0", "#wait 40", Look, "#key E", "#wait 30", Look);
            Assert.Contains("'InteractionText': \"Dipsy's corpse\"", s[0]);
            Assert.Contains("'InteractionText': \"[E] Dipsy's corpse\"", s[1]);
            Assert.DoesNotContain("Dipsy", s[2]);
        }

        [Fact]
        public void TheLadderWaitsForTheDiaryAndTheCorkboardShowsANote()
        {
            // The ladder on the right refuses before the diary is read. The corkboard on the left
            // opens on E and shows its note on LeftButton. The later steps reach the diary ahead
            // and then the ladder, whose scene load shows in s[2], the part that runs to the end.
            string[] s = Play(false, "HideoutDay", "#mouse 450 0", "#wait 30", "#key E", "#wait 90", Look,
                "#mouse -900 0", "#wait 30", "#key E", "#wait 60", Look, "#key LeftButton", "#wait 60", Look, "#key E", "#wait 30", "#key E", "#wait 30",
                "#mouse 450 0", "#wait 30", "#key E", "#wait 10", "#mouse 450 0", "#wait 30", "#key E", "#wait 200");
            Assert.Contains("'DialogueText': \"I should read White's diary before I go.\"", s[0]);
            Assert.DoesNotContain("TranscriptionText", s[1]);
            Assert.Contains("'TranscriptionText': \"Day 3: the custard machine is broken again.\"", s[2]);
            Assert.DoesNotContain("MainlandDay", s[0] + s[1]);
            Assert.Contains("Begin loading scenes (Assets/Scenes/MainlandDay.unity)", s[2]);
        }

        [Fact]
        public void AWrongKeypadCodeIsClearedAndOpensNothingWhileTheRightCodesDo()
        {
            // 675 turns 135 degrees right to the PC, and E opens it.
            string[] pc = { "#mouse 675 0", "#wait 30", "#key E", "#wait 60" };
            // 123 shows in the input and Enter clears it; 087 shows no Phil here and 451 plays the
            // Nolik video.
            string[] s = Play(false, "HideoutDay", pc.Concat(new[] { "#click Key1", "#click Key2", "#click Key3", Look, "#click KeyEnter", Look,
                "#click Key0", "#click Key8", "#click Key7", "#click KeyEnter", Look, "#click Key4", "#click Key5", "#click Key1", "#click KeyEnter", Look }).ToArray());
            Assert.Contains("'KeypadInput': \"123\"", s[0]);
            Assert.DoesNotContain("KeypadInput", s[1]);
            Assert.DoesNotContain("Phil", s[2]);
            Assert.Contains("'NolikVideo'", s[3]);

            // In HideoutDusk the same 087 shows Phil's text.
            s = Play(false, "HideoutDusk", pc.Concat(new[] { "#click Key0", "#click Key8", "#click Key7", "#click KeyEnter", Look }).ToArray());
            Assert.Contains("'PhilText'", s[0]);
        }

        [Fact]
        public void ThePCShowsTheChatAndThreeLettersOnDayAndReadMailPlaysItsDialogueOnCloseInDusk()
        {
            string[] pc = { "#mouse 675 0", "#wait 30", "#key E", "#wait 60" };
            // Letter1's content shows beside the chat, and HideoutDay offers no Letter3.
            string[] s = Play(false, "HideoutDay", pc.Concat(new[] { "#click Letter1", Look }).ToArray());
            Assert.Contains("'ChatContent': \"White - 21:04: Anyone still on site?\\n", s[0]);
            Assert.Contains("'LetterContent': \"Power cuts\\nWhite\\n\\nThe generator failed again.\"", s[0]);
            Assert.DoesNotContain("Letter3", s[0]);

            // In Dusk, closing Letter3 with E plays White's mail dialogue.
            s = Play(false, "HideoutDusk", pc.Concat(new[] { "#click Letter3", "#key E", "#wait 30", Look }).ToArray());
            Assert.Contains("'DialogueText': \"White's mail", s[0]);
        }

        [Fact]
        public void RunningLongShowsTheRunHintAndAZoneHintsTheFlashlightUntilItIsTaken()
        {
            // After a 45 degree turn, a 300 run shows the inventory panel but no hint, and the run
            // hint follows 200 later; after F takes the flashlight, the panel is gone.
            string[] s = Play(false, "HideoutDay", "#mouse 225 0", "#wait 30", "#key W+LeftShift 300", "#wait 30", Look, "#wait 200", Look, "#key F", "#wait 300", Look);
            Assert.Contains("Panel 'InventoryGUI' alpha=1", s[0]);
            Assert.DoesNotContain("HelpText", s[0]);
            Assert.Contains("'HelpText': \"Running drains stamina: walk to get it back.\"", s[1]);
            Assert.Contains("Panel 'InventoryGUI' alpha=1", s[1]);
            Assert.DoesNotContain("InventoryGUI", s[2]);
        }
    }
}
