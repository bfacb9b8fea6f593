/*
 * Holds the game's fixed catalogue of playable content as static data, along with the lookups that
 * walk it. Ids name universes and worlds; each World carries an ordered Level array and each
 * Universe an ordered World array. Static fields are built once, in the order they are written, so
 * a world must be declared after the world it names as previousWorld and a universe after all its
 * worlds. Lookups search AllWorlds or AllUniverses (plus the tutorial universe) and fall back to
 * the two mutable user-music fields only when no built-in entry matches. The progression helpers
 * treat a universe as one flat run of levels, ordered by its World array and then by each world's
 * Level array.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace FendaVex
{
    /// <summary>
    /// Every member is static or const and no instance state exists, so every caller shares one
    /// catalogue and one pair of user-music slots.
    /// </summary>
    public class GameModels
	{
        /// <summary>
        /// TutorialUniverse is not in AllUniverses, so this id is resolved only by the dedicated
        /// check at the top of GetUniverseById. GetUniverseIndexById and GetUniverseIndexWithinGame
        /// throw for it.
        /// </summary>
        public const string TutorialUniverseId = "TUTORIAL_UNIVERSE";
        /// <summary>
        /// No built-in Universe uses this id. GetUniverseById recognises it, and only while
        /// currentUserMusicUniverse is non-null.
        /// </summary>
        public const string UserMusicUniverseId = "USER_MUSIC_UNIVERSE";
        /// <summary>
        /// All fourteen classical worlds pass this as their universe argument. GetNextWorld and
        /// GetLevelIndexWithinUniverse find a world's universe through that argument, so it must
        /// name the universe whose array lists the world. GetFirstUniverseId returns it, because
        /// ClassicalMusicUniverse sits at index 0 of AllUniverses.
        /// </summary>
        public const string ClassicalMusicUniverseId = "CLASSICAL_MUSIC_UNIVERSE";
        /// <summary>
        /// Carried by the eleven worlds listed in CosmosUniverse. That universe is last in
        /// AllUniverses, at index 2.
        /// </summary>
        public const string CosmosUniverseId = "COSMOS_UNIVERSE";
        /// <summary>
        /// Carried by the twelve worlds listed in Nebulane. That universe is at index 1 of
        /// AllUniverses even though it is declared after CosmosUniverse.
        /// </summary>
        public const string NebulaneUniverseId = "NEBULANE_UNIVERSE";
        /// <summary>
        /// Passed as the first argument of the Score.UniverseProgressScore given to CosmosUniverse
        /// and Nebulane. No Universe here carries this id, so GetUniverseById, GetUniverseIndexById
        /// and GetUniverseIndexWithinGame all throw for it.
        /// </summary>
        public const string ANY_UNIVERSE_ID = "ANY_UNIVERSE";
        /// <summary>
        /// The three leaderboard ids go to the Universe constructors as the third argument: this
        /// one for ClassicalMusicUniverse, the next two for Nebulane and CosmosUniverse.
        /// TutorialUniverse passes string.Empty in that position instead.
        /// </summary>
        public const string ClassicalMusicUniverseLeaderboardId = "YOUR_CLASSICAL_LEADERBOARD_ID";
        public const string NebulaneLeaderboardId = "YOUR_NEBULANE_LEADERBOARD_ID";
        public const string CosmosUniverseLeaderboardId = "YOUR_COSMOS_LEADERBOARD_ID";

        /// <summary>
        /// GetWorldById returns currentUserMusicWorld for this id only after every entry of
        /// AllWorlds has failed to match, and only while that field is set. Otherwise the lookup
        /// ends in its ArgumentException.
        /// </summary>
        public const string UserMusicWorldId = "USER_MUSIC_WORLD";
        /// <summary>
        /// Each world id is used twice: as the World's own id and as the world argument of every
        /// one of its Level objects. GetNextLevel and GetLevelIndexWithinUniverse look a level's
        /// world up again through that second copy, so the two copies must stay identical.
        /// </summary>
        public const string BlueDanubeId = "BLUE_DANUBE";
        public const string SugarPlumFairyId = "SUGAR_PLUM_FAIRY";
        public const string CarmenHabaneraId = "CARMEN_HABANERA";
        public const string DanceReedPipesId = "DANCE_REED_PIPES";
        public const string MozartSonata283Id = "MOZART_SONATA_283";
        public const string ChostakovitchWaltz2Id = "CHOSTAKOVITCH_WALTZ_2";
        public const string MozartSymphony40Id = "MOZART_SYMPHONY_40";
        public const string MontaguesCapuletsId = "MONTAGUES_CAPULETS";
        public const string SwanLakeId = "SWAN_LAKE";
        public const string MozartQueenOfTheNightId = "MOZART_QUEEN_OF_THE_NIGHT";
        public const string MoonLightSonataThreeWorldId = "MOONLIGHT_SONATA_THREE";
        public const string FlowerDuetWorldId = "FLOWER_DUET";
        public const string ChopinNocturne2WorldId = "CHOPIN_NOCTURNE2";
        public const string BarberOfSevilleWorldId = "BARBER_SEVILLE";
        public const string PompAndCircumstancesWorldId = "POMP_CIRCUMSTANCES";
        public const string StarWarsWorldId = "STAR_WARS";
        public const string GodfatherWorldId = "THE_GODFATHER";
        public const string SleepingBeautyWorldId = "SLEEPING_BEAUTY";
        public const string IndianaJonesWorldId = "INDIANA_JONES";
        public const string MomentsMusicauxWorldId = "MOMENTS_MUSICAUX";
        public const string ALittleSerenadeWorldId = "A_LITTLE_SERENADE";
        public const string GolliwogsCakeWalkWorldId = "GOLLIWOGS_CAKEWALK";
        public const string TurkishMarchWorldId = "TURKISH_MARCH";
        public const string ChopinOp64WorldId = "CHOPIN_OP64";
        public const string CosmosWIP10WorldId = "COSMOS_WIP_10";
        public const string TheEntertainerWorldId = "THE_ENTERTAINER";
        public const string PrinceAliWorldId = "PRINCE_ALI";
        public const string ChopinWaltzAmWorldId = "CHOPIN_WALTZ_AM";
        public const string InDreamsWorldId = "IN_DREAMS";
        public const string BeautyAndMonsterWorldId = "BEAUTY_AND_MONSTER";
        public const string LittleMenWorldId = "LITTLE_MEN";
        public const string GameOfKingsWorldId = "GAME_OF_KINGS";
        public const string MozartLacrimosaWorldId = "MOZART_LACRIMOSA";
        public const string BoccheriniMinuettoWorldId = "BOCCHERINI_MINUETTO";
        public const string WaltzOfTheFlowersWorldId = "WALTZ_OF_THE_FLOWERS";
        public const string LaDonaEMobileWorldId = "LA_DONA_E_MOBILE";
        public const string ThePrincessWorldId = "THE_PRINCESS";
        public const string VariationsN1WorldId = "VARIATIONS_N1";
        public const string MozartSonataCWorldId = "MOZART_SONATA_C";

        /// <summary>
        /// Built once at class initialization from two skin name strings, the classical universe id
        /// and the number 4. UnlockEvolve decides what those values mean; nothing else in this
        /// class reads the field.
        /// </summary>
        public static readonly UnlockEvolve EvolveUnicorn = new UnlockEvolve("skin_1", "skin_1_evol", ClassicalMusicUniverseId, 4);

        /// <summary>
        /// The only world of the tutorial universe, with three levels and no previousWorld.
        /// TutorialUniverse lists nothing else, so GetNextWorld returns null for it and
        /// GetNextLevel returns null after its level 2. Each title key here and below goes through
        /// translate() exactly once, while the static fields are initialized, so the resulting
        /// strings reflect the state translate() reads at that moment.
        /// </summary>
        public static readonly World PompAndCircumstances = new World(
                    PompAndCircumstancesWorldId, TutorialUniverseId, "pomp_and_circumstances_midi_events", 4517964, "world_pomp_and_circustances".translate(),
                    GameUtils.Direction.Forward,
                    new Level[]
                    { new Level(0, PompAndCircumstancesWorldId, 22, Level.CameraMovementTypeEnum.None, null, false, 39, 2, 0.5f),
                        new Level(1, PompAndCircumstancesWorldId, 22, Level.CameraMovementTypeEnum.None, null, false, 35, 2, 0.5f),
                        new Level(2, PompAndCircumstancesWorldId, 22, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f) });

        /// <summary>
        /// Must follow PompAndCircumstances, because static initializers run in textual order and
        /// an earlier declaration would put null into the array. It is left out of AllUniverses, so
        /// only GetUniverseById can reach it. Unlike CosmosUniverse and Nebulane, it gets no
        /// Score.UniverseProgressScore, and string.Empty fills the leaderboard slot.
        /// </summary>
        public static readonly Universe TutorialUniverse = new Universe(
                    TutorialUniverseId, "universe_tutorial".translate(), string.Empty,
                    new World[]
                    { PompAndCircumstances }
                );

        /// <summary>
        /// Thirteen levels, last in ClassicalMusicUniverse's World array, and built without
        /// previousWorld, so GetNextWorld returns null for it and GetNextLevel ends the universe
        /// after its level 12. It is declared first among the classical worlds because
        /// MozartSymphony40 names it. Levels 6, 7 and 12 use Reverse camera movement, and level 12
        /// is the only one of its levels with a non-null fifth argument ("skin_3"). Its flat
        /// indices within the universe run from 197 to 209.
        /// </summary>
        public static readonly World BarberOfSeville = new World(
            BarberOfSevilleWorldId, ClassicalMusicUniverseId, "barber_of_seville_midi_events", 1789465, "world_barber_of_seville".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, BarberOfSevilleWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 23, 2, 0.5f),
                new Level(1, BarberOfSevilleWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 23, 2, 0.5f),
                new Level(2, BarberOfSevilleWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 21, 2, 0.5f),
                new Level(3, BarberOfSevilleWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 21, 2, 0.5f),
                new Level(4, BarberOfSevilleWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 21, 2, 0.5f),
                new Level(5, BarberOfSevilleWorldId, 59, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(6, BarberOfSevilleWorldId, 54, Level.CameraMovementTypeEnum.Reverse, null, false, 22, 2, 0.5f),
                new Level(7, BarberOfSevilleWorldId, 54, Level.CameraMovementTypeEnum.Reverse, null, false, 20, 2, 0.5f),
                new Level(8, BarberOfSevilleWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 23, 2, 0.5f),
                new Level(9, BarberOfSevilleWorldId, 58, Level.CameraMovementTypeEnum.None, null, false, 22, 2, 0.5f),
                new Level(10, BarberOfSevilleWorldId, 58, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(11, BarberOfSevilleWorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 22, 2, 0.5f),
                new Level(12, BarberOfSevilleWorldId, 61, Level.CameraMovementTypeEnum.Reverse, "skin_3", false, 21, 2, 0.5f)
            }
        );

        /// <summary>
        /// Twenty-three levels, second to last in the classical World array, so GetNextWorld
        /// returns BarberOfSeville, the same world passed here as previousWorld. Every world in
        /// this file that has a previousWorld follows this pattern: the argument names the world
        /// after it in its universe's array, and the last world of each array has none. Reverse
        /// camera movement appears at levels 8, 9, 15 and 22. Flat indices within the universe are
        /// 174 to 196.
        /// </summary>
        public static readonly World MozartSymphony40 = new World(
            MozartSymphony40Id, ClassicalMusicUniverseId, "mozart_symphony_40_midi_events", 4785672, "world_mozard_symphony40".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, MozartSymphony40Id, 55, Level.CameraMovementTypeEnum.None, null, false, 21, 2, 0.5f),
                new Level(1, MozartSymphony40Id, 62, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(2, MozartSymphony40Id, 56, Level.CameraMovementTypeEnum.None, null, false, 21, 2, 0.5f),
                new Level(3, MozartSymphony40Id, 61, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(4, MozartSymphony40Id, 59, Level.CameraMovementTypeEnum.None, null, false, 21, 3, 0.5f),
                new Level(5, MozartSymphony40Id, 55, Level.CameraMovementTypeEnum.None, null, false, 23, 2, 0.5f),
                new Level(6, MozartSymphony40Id, 57, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(7, MozartSymphony40Id, 53, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(8, MozartSymphony40Id, 58, Level.CameraMovementTypeEnum.Reverse, null, false, 25, 2, 0.5f),
                new Level(9, MozartSymphony40Id, 58, Level.CameraMovementTypeEnum.Reverse, null, false, 24, 2, 0.5f),
                new Level(10, MozartSymphony40Id, 59, Level.CameraMovementTypeEnum.None, null, false, 22, 2, 0.5f),
                new Level(11, MozartSymphony40Id, 61, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(12, MozartSymphony40Id, 61, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(13, MozartSymphony40Id, 59, Level.CameraMovementTypeEnum.None, null, false, 22, 2, 0.5f),
                new Level(14, MozartSymphony40Id, 58, Level.CameraMovementTypeEnum.None, null, false, 23, 2, 0.5f),
                new Level(15, MozartSymphony40Id, 60, Level.CameraMovementTypeEnum.Reverse, null, false, 23, 2, 0.5f),
                new Level(16, MozartSymphony40Id, 57, Level.CameraMovementTypeEnum.None, null, false, 21, 2, 0.5f),
                new Level(17, MozartSymphony40Id, 57, Level.CameraMovementTypeEnum.None, null, false, 22, 2, 0.5f),
                new Level(18, MozartSymphony40Id, 59, Level.CameraMovementTypeEnum.None, null, false, 22, 2, 0.5f),
                new Level(19, MozartSymphony40Id, 60, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(20, MozartSymphony40Id, 53, Level.CameraMovementTypeEnum.None, null, false, 20, 2, 0.5f),
                new Level(21, MozartSymphony40Id, 57, Level.CameraMovementTypeEnum.None, null, false, 22, 2, 0.5f),
                new Level(22, MozartSymphony40Id, 58, Level.CameraMovementTypeEnum.Reverse, null, false, 22, 2, 0.5f)
            },
            previousWorld: BarberOfSeville
        );

        /// <summary>
        /// Twenty-nine levels, the most of any world here, and one of the worlds built with
        /// Direction.Left. It comes just before MozartSymphony40 in the classical array, so its
        /// previousWorld and its GetNextWorld result are both that world. Eleven worlds with 145
        /// levels in total precede it, so GetLevelIndexWithinUniverse maps its level 0 to 145 and
        /// level 28 to 173. Zoom is used at levels 0, 2, 14 and 17, and Reverse at 9, 22 and 28.
        /// </summary>
        public static readonly World MoonLightSonataThree = new World(
            MoonLightSonataThreeWorldId, ClassicalMusicUniverseId, "moonlight_sonata_three_midi_events", 453795433, "world_moonlight_sonata_3".translate(),
            GameUtils.Direction.Left,
            new Level[]
            {
                new Level(0, MoonLightSonataThreeWorldId, 59, Level.CameraMovementTypeEnum.Zoom, null, false, 26, 3, 0.5f),
                new Level(1, MoonLightSonataThreeWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(2, MoonLightSonataThreeWorldId, 59, Level.CameraMovementTypeEnum.Zoom, null, false, 24, 2, 0.5f),
                new Level(3, MoonLightSonataThreeWorldId, 58, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(4, MoonLightSonataThreeWorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(5, MoonLightSonataThreeWorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(6, MoonLightSonataThreeWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(7, MoonLightSonataThreeWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(8, MoonLightSonataThreeWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(9, MoonLightSonataThreeWorldId, 59, Level.CameraMovementTypeEnum.Reverse, null, false, 28, 2, 0.5f),
                new Level(10, MoonLightSonataThreeWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(11, MoonLightSonataThreeWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(12, MoonLightSonataThreeWorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(13, MoonLightSonataThreeWorldId, 58, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(14, MoonLightSonataThreeWorldId, 61, Level.CameraMovementTypeEnum.Zoom, null, false, 25, 3, 0.5f),
                new Level(15, MoonLightSonataThreeWorldId, 61, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(16, MoonLightSonataThreeWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(17, MoonLightSonataThreeWorldId, 60, Level.CameraMovementTypeEnum.Zoom, null, false, 26, 3, 0.5f),
                new Level(18, MoonLightSonataThreeWorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 28, 3, 0.5f),
                new Level(19, MoonLightSonataThreeWorldId, 61, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(20, MoonLightSonataThreeWorldId, 61, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(21, MoonLightSonataThreeWorldId, 59, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(22, MoonLightSonataThreeWorldId, 59, Level.CameraMovementTypeEnum.Reverse, null, false, 28, 2, 0.5f),
                new Level(23, MoonLightSonataThreeWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(24, MoonLightSonataThreeWorldId, 58, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(25, MoonLightSonataThreeWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(26, MoonLightSonataThreeWorldId, 58, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(27, MoonLightSonataThreeWorldId, 61, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(28, MoonLightSonataThreeWorldId, 61, Level.CameraMovementTypeEnum.Reverse, null, false, 24, 2, 0.5f)
            },
            previousWorld: MozartSymphony40
        );

        /// <summary>
        /// Fifteen levels, all with camera movement None. Level 9 carries "skin_2" as its fifth
        /// argument. In the classical array it sits between SwanLake and MoonLightSonataThree, so
        /// GetNextLevel moves from its level 14 to MoonLightSonataThree level 0. Its offset in the
        /// universe is 130, so level 9 maps to flat index 139.
        /// </summary>
        public static readonly World MozartQueenOfTheNight = new World(
            MozartQueenOfTheNightId, ClassicalMusicUniverseId, "mozart_queen_of_the_night_midi_events", 453456123, "world_queen_of_the_night".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, MozartQueenOfTheNightId, 56, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(1, MozartQueenOfTheNightId, 56, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(2, MozartQueenOfTheNightId, 56, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(3, MozartQueenOfTheNightId, 59, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(4, MozartQueenOfTheNightId, 59, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(5, MozartQueenOfTheNightId, 58, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(6, MozartQueenOfTheNightId, 58, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(7, MozartQueenOfTheNightId, 58, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(8, MozartQueenOfTheNightId, 52, Level.CameraMovementTypeEnum.None, null, false, 23, 2, 0.5f),
                new Level(9, MozartQueenOfTheNightId, 60, Level.CameraMovementTypeEnum.None, "skin_2", false, 29, 2, 0.5f),
                new Level(10, MozartQueenOfTheNightId, 60, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(11, MozartQueenOfTheNightId, 57, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(12, MozartQueenOfTheNightId, 58, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(13, MozartQueenOfTheNightId, 59, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(14, MozartQueenOfTheNightId, 60, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f)
            },
            previousWorld: MoonLightSonataThree
        );

        /// <summary>
        /// Fifteen levels built with Direction.Left. Levels 12 and 13 are its only Zoom levels, and
        /// both pass 4 as the eighth argument where most levels pass 2. It precedes
        /// MozartQueenOfTheNight in the classical array and names it as previousWorld. The ten
        /// worlds before it hold 115 levels, so its levels occupy flat indices 115 to 129.
        /// </summary>
        public static readonly World SwanLake = new World(
            SwanLakeId, ClassicalMusicUniverseId, "swan_lake_midi_events", 47896859, "world_swan_lake".translate(),
            GameUtils.Direction.Left,
            new Level[]
            {
                new Level(0, SwanLakeId, 55, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(1, SwanLakeId, 55, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(2, SwanLakeId, 55, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(3, SwanLakeId, 53, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(4, SwanLakeId, 53, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(5, SwanLakeId, 52, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(6, SwanLakeId, 58, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(7, SwanLakeId, 58, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(8, SwanLakeId, 57, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(9, SwanLakeId, 58, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(10, SwanLakeId, 58, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(11, SwanLakeId, 57, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(12, SwanLakeId, 58, Level.CameraMovementTypeEnum.Zoom, null, false, 26, 4, 0.5f),
                new Level(13, SwanLakeId, 59, Level.CameraMovementTypeEnum.Zoom, null, false, 25, 4, 0.5f),
                new Level(14, SwanLakeId, 61, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f)
            },
            previousWorld: MozartQueenOfTheNight
        );

        /// <summary>
        /// Thirteen levels with Zoom at levels 3 and 7, both paired with 3 in the eighth argument.
        /// GetNextWorld returns SwanLake, which also appears as previousWorld. Ninth in the
        /// classical array with 102 levels before it, so GetUniverseLevelsUntil with levelIndex 102
        /// stops after this world's level 0.
        /// </summary>
        public static readonly World MozartSonata283 = new World(
            MozartSonata283Id, ClassicalMusicUniverseId, "mozart_sonata_k283_midi_events", 569875, "world_mozart_piano_sonata_5".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, MozartSonata283Id, 53, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(1, MozartSonata283Id, 53, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(2, MozartSonata283Id, 53, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(3, MozartSonata283Id, 53, Level.CameraMovementTypeEnum.Zoom, null, false, 28, 3, 0.5f),
                new Level(4, MozartSonata283Id, 56, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(5, MozartSonata283Id, 54, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(6, MozartSonata283Id, 54, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(7, MozartSonata283Id, 57, Level.CameraMovementTypeEnum.Zoom, null, false, 28, 3, 0.5f),
                new Level(8, MozartSonata283Id, 57, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(9, MozartSonata283Id, 55, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(10, MozartSonata283Id, 55, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(11, MozartSonata283Id, 57, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(12, MozartSonata283Id, 57, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f)
            },
            previousWorld: SwanLake
        );

        /// <summary>
        /// Seventeen levels, and level 4 is the only one with Zoom. It precedes MozartSonata283 in
        /// the classical array, so that world is both its previousWorld and its next world. Its
        /// levels start at flat index 85 in the universe.
        /// </summary>
        public static readonly World ChopinNocturne2 = new World(
            ChopinNocturne2WorldId, ClassicalMusicUniverseId, "chopin_nocturne_op9_no2_midi_events", 1678495, "world_chopin_nocturne_2".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, ChopinNocturne2WorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(1, ChopinNocturne2WorldId, 47, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(2, ChopinNocturne2WorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(3, ChopinNocturne2WorldId, 49, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(4, ChopinNocturne2WorldId, 46, Level.CameraMovementTypeEnum.Zoom, null, false, 26, 3, 0.5f),
                new Level(5, ChopinNocturne2WorldId, 50, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(6, ChopinNocturne2WorldId, 50, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(7, ChopinNocturne2WorldId, 50, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(8, ChopinNocturne2WorldId, 50, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(9, ChopinNocturne2WorldId, 50, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(10, ChopinNocturne2WorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(11, ChopinNocturne2WorldId, 47, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(12, ChopinNocturne2WorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(13, ChopinNocturne2WorldId, 49, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(14, ChopinNocturne2WorldId, 40, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(15, ChopinNocturne2WorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(16, ChopinNocturne2WorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f)
            },
            previousWorld: MozartSonata283
        );

        /// <summary>
        /// Seventeen levels. Level 1 has "skin_5" as its fifth argument, and Zoom is used at levels
        /// 3, 5, 6, 11 and 12. It sits seventh in the classical array, right before
        /// ChopinNocturne2. The 68 levels of the six worlds before it put its level 16 at flat
        /// index 84.
        /// </summary>
        public static readonly World MontaguesCapulets = new World(
            MontaguesCapuletsId, ClassicalMusicUniverseId, "montagues_and_capulets_midi_events", 1745895, "world_montagues_and_capulets".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, MontaguesCapuletsId, 45, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(1, MontaguesCapuletsId, 45, Level.CameraMovementTypeEnum.None, "skin_5", false, 30, 2, 0.5f),
                new Level(2, MontaguesCapuletsId, 45, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(3, MontaguesCapuletsId, 50, Level.CameraMovementTypeEnum.Zoom, null, false, 29, 3, 0.5f),
                new Level(4, MontaguesCapuletsId, 42, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(5, MontaguesCapuletsId, 50, Level.CameraMovementTypeEnum.Zoom, null, false, 29, 3, 0.5f),
                new Level(6, MontaguesCapuletsId, 52, Level.CameraMovementTypeEnum.Zoom, null, false, 29, 3, 0.5f),
                new Level(7, MontaguesCapuletsId, 48, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(8, MontaguesCapuletsId, 52, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f),
                new Level(9, MontaguesCapuletsId, 45, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(10, MontaguesCapuletsId, 50, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(11, MontaguesCapuletsId, 50, Level.CameraMovementTypeEnum.Zoom, null, false, 30, 2, 0.5f),
                new Level(12, MontaguesCapuletsId, 52, Level.CameraMovementTypeEnum.Zoom, null, false, 30, 2, 0.5f),
                new Level(13, MontaguesCapuletsId, 52, Level.CameraMovementTypeEnum.None, null, false, 29, 3, 0.5f),
                new Level(14, MontaguesCapuletsId, 52, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(15, MontaguesCapuletsId, 52, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(16, MontaguesCapuletsId, 56, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f)
            },
            previousWorld: ChopinNocturne2
        );

        /// <summary>
        /// Fifteen levels, declared on one line with its id, unlike the worlds around it. The
        /// eighth argument varies more here than elsewhere: 4 at levels 3, 4 and 6, 0 at level 8,
        /// and 1 at levels 12 to 14. Zoom appears at levels 3, 4, 6, 10 and 11. GetNextWorld
        /// returns MontaguesCapulets, and its first flat index is 53.
        /// </summary>
        public static readonly World ChostakovitchWaltz2 = new World(ChostakovitchWaltz2Id, ClassicalMusicUniverseId, "chostakovitch_Waltz_N2_midi_envents", 468513759, "world_chostakovitch_waltz_2".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, ChostakovitchWaltz2Id, 45, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(1, ChostakovitchWaltz2Id, 45, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(2, ChostakovitchWaltz2Id, 45, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f),
                new Level(3, ChostakovitchWaltz2Id, 50, Level.CameraMovementTypeEnum.Zoom, null, false, 32, 4, 0.5f),
                new Level(4, ChostakovitchWaltz2Id, 53, Level.CameraMovementTypeEnum.Zoom, null, false, 29, 4, 0.5f),
                new Level(5, ChostakovitchWaltz2Id, 53, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(6, ChostakovitchWaltz2Id, 45, Level.CameraMovementTypeEnum.Zoom, null, false, 25, 4, 0.5f),
                new Level(7, ChostakovitchWaltz2Id, 48, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(8, ChostakovitchWaltz2Id, 42, Level.CameraMovementTypeEnum.None, null, false, 25, 0, 0.5f),
                new Level(9, ChostakovitchWaltz2Id, 48, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(10, ChostakovitchWaltz2Id, 52, Level.CameraMovementTypeEnum.Zoom, null, false, 29, 2, 0.5f),
                new Level(11, ChostakovitchWaltz2Id, 52, Level.CameraMovementTypeEnum.Zoom, null, false, 27, 2, 0.5f),
                new Level(12, ChostakovitchWaltz2Id, 45, Level.CameraMovementTypeEnum.None, null, false, 25, 1, 0.5f),
                new Level(13, ChostakovitchWaltz2Id, 48, Level.CameraMovementTypeEnum.None, null, false, 27, 1, 0.5f),
                new Level(14, ChostakovitchWaltz2Id, 52, Level.CameraMovementTypeEnum.None, null, false, 27, 1, 0.5f)
            },
            previousWorld: MontaguesCapulets
        );

        /// <summary>
        /// Twelve levels built with Direction.Left, with Zoom only at level 3. Fifth in the
        /// classical array, so GetNextLevel goes from its level 11 to ChostakovitchWaltz2 level 0.
        /// Its levels span flat indices 41 to 52.
        /// </summary>
        public static readonly World DanceReedPipes = new World(
            DanceReedPipesId, ClassicalMusicUniverseId, "dance_of_the_reed_pipes_midi_events", 187658495, "world_dance_reed_pipes".translate(),
            GameUtils.Direction.Left,
            new Level[]
            {
                new Level(0, DanceReedPipesId, 40, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(1, DanceReedPipesId, 40, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(2, DanceReedPipesId, 40, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(3, DanceReedPipesId, 45, Level.CameraMovementTypeEnum.Zoom, null, false, 28, 3, 0.5f),
                new Level(4, DanceReedPipesId, 40, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(5, DanceReedPipesId, 45, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(6, DanceReedPipesId, 45, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(7, DanceReedPipesId, 50, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f),
                new Level(8, DanceReedPipesId, 50, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f),
                new Level(9, DanceReedPipesId, 46, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(10, DanceReedPipesId, 48, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f),
                new Level(11, DanceReedPipesId, 50, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f)
            },
            previousWorld: ChostakovitchWaltz2
        );

        /// <summary>
        /// Thirteen levels with Zoom at levels 7 and 11. It precedes DanceReedPipes in the
        /// classical array and names it as previousWorld. SugarPlumFairy, CarmenHabanera and
        /// BlueDanube hold 28 levels before it, so its level 0 is flat index 28.
        /// </summary>
        public static readonly World FlowerDuet = new World(
            FlowerDuetWorldId, ClassicalMusicUniverseId, "lakme_flower_duet_midi_events", 18496245, "world_flower_duet".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, FlowerDuetWorldId, 37, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(1, FlowerDuetWorldId, 37, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(2, FlowerDuetWorldId, 40, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(3, FlowerDuetWorldId, 40, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(4, FlowerDuetWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f),
                new Level(5, FlowerDuetWorldId, 40, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(6, FlowerDuetWorldId, 42, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(7, FlowerDuetWorldId, 42, Level.CameraMovementTypeEnum.Zoom, null, false, 30, 3, 0.5f),
                new Level(8, FlowerDuetWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(9, FlowerDuetWorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(10, FlowerDuetWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f),
                new Level(11, FlowerDuetWorldId, 41, Level.CameraMovementTypeEnum.Zoom, null, false, 30, 2, 0.5f),
                new Level(12, FlowerDuetWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f)
            },
            previousWorld: DanceReedPipes
        );

        /// <summary>
        /// Six levels, the fewest outside the tutorial, with Direction.Left and no camera movement.
        /// AllWorlds lists it before CarmenHabanera but the classical array lists it after; only
        /// the universe array sets progression, since GetWorldById searches by id. Example: its
        /// level 5 is its last, so GetNextLevel returns FlowerDuet level 0, and its level 2 maps to
        /// flat index 13 + 9 + 2 = 24.
        /// </summary>
        public static readonly World BlueDanube = new World(BlueDanubeId, ClassicalMusicUniverseId, "blue_danube_midi_events", 13457862, "world_blue_danube".translate(),
            GameUtils.Direction.Left,
            new Level[]
            {
                new Level(0, BlueDanubeId, 32, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(1, BlueDanubeId, 32, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(2, BlueDanubeId, 36, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(3, BlueDanubeId, 32, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(4, BlueDanubeId, 40, Level.CameraMovementTypeEnum.None, null, false, 33, 2, 0.5f),
                new Level(5, BlueDanubeId, 42, Level.CameraMovementTypeEnum.None, null, false, 33, 2, 0.5f)
            },
            previousWorld: FlowerDuet
        );


        /// <summary>
        /// Nine levels with Zoom at levels 1 and 4. Second in the classical array, right after
        /// SugarPlumFairy, so SugarPlumFairy's 13 levels come first: GetLevelIndexWithinUniverse
        /// gives 13 + 4 = 17 for its level 4. GetNextWorld returns BlueDanube.
        /// </summary>
        public static readonly World CarmenHabanera = new World(CarmenHabaneraId, ClassicalMusicUniverseId, "carmen_habanera_midi_events", 468513789, "world_carmen_habanera".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, CarmenHabaneraId, 30, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(1, CarmenHabaneraId, 30, Level.CameraMovementTypeEnum.Zoom, null, false, 29, 2, 0.5f),
                new Level(2, CarmenHabaneraId, 33, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(3, CarmenHabaneraId, 34, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f),
                new Level(4, CarmenHabaneraId, 38, Level.CameraMovementTypeEnum.Zoom, null, false, 34, 2, 0.5f),
                new Level(5, CarmenHabaneraId, 39, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f),
                new Level(6, CarmenHabaneraId, 37, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(7, CarmenHabaneraId, 40, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f),
                new Level(8, CarmenHabaneraId, 42, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f)
            },
            previousWorld: BlueDanube
        );

        /// <summary>
        /// Thirteen levels and first in the classical array, so its level 0 is flat index 0 of the
        /// universe GetFirstUniverseId names. Level 0 is one of only two levels in this file whose
        /// sixth argument is true; the other is StarWars level 0, also first in its universe. Level
        /// 9 carries "skin_8", and Zoom is used at levels 2, 6 and 11. It is declared last among
        /// the classical worlds because it names CarmenHabanera.
        /// </summary>
        public static readonly World SugarPlumFairy = new World(
            SugarPlumFairyId, ClassicalMusicUniverseId, "dance_of_the_sugar_plum_fairy_midi_events", 468513789, "world_sugar_plum_fairy".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, SugarPlumFairyId, 25, Level.CameraMovementTypeEnum.None, null, true, 27, 2, 0.5f),
                new Level(1, SugarPlumFairyId, 25, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(2, SugarPlumFairyId, 25, Level.CameraMovementTypeEnum.Zoom, null, false, 27, 2, 0.5f),
                new Level(3, SugarPlumFairyId, 28, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(4, SugarPlumFairyId, 28, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(5, SugarPlumFairyId, 30, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(6, SugarPlumFairyId, 30, Level.CameraMovementTypeEnum.Zoom, null, false, 29, 2, 0.5f),
                new Level(7, SugarPlumFairyId, 30, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(8, SugarPlumFairyId, 32, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(9, SugarPlumFairyId, 33, Level.CameraMovementTypeEnum.None, "skin_8", false, 32, 2, 0.5f),
                new Level(10, SugarPlumFairyId, 33, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f),
                new Level(11, SugarPlumFairyId, 34, Level.CameraMovementTypeEnum.Zoom, null, false, 34, 2, 0.5f),
                new Level(12, SugarPlumFairyId, 36, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f)
            },
            previousWorld: CarmenHabanera
        );

        /// <summary>
        /// Fourteen worlds holding 210 levels, which is what ComputeTotalNumberOfLevels returns for
        /// this id. Array order is play order: GetNextWorld, GetNextLevel,
        /// GetLevelIndexWithinUniverse and GetUniverseLevelsUntil walk it from SugarPlumFairy to
        /// BarberOfSeville. Inserting or moving a world shifts the flat index of every level after
        /// it. No progress score argument is given.
        /// </summary>
        public static readonly Universe ClassicalMusicUniverse = new Universe(
            ClassicalMusicUniverseId, "universe_classical".translate(), ClassicalMusicUniverseLeaderboardId,
            new World[]
            {
                SugarPlumFairy,
                CarmenHabanera,
                BlueDanube,
                FlowerDuet,
                DanceReedPipes,
                ChostakovitchWaltz2,
                MontaguesCapulets,
                ChopinNocturne2,
                MozartSonata283,
                SwanLake,
                MozartQueenOfTheNight,
                MoonLightSonataThree,
                MozartSymphony40,
                BarberOfSeville                
            }
        );

        /// <summary>
        /// Ten levels, last in CosmosUniverse's array, and built without previousWorld, so the
        /// universe ends after its level 9. That level carries "skin_12". Level 4 uses Rotate and
        /// level 5 uses Zoom with 4 in the eighth argument. The ten worlds before it hold 107
        /// levels, giving it flat indices 107 to 116.
        /// </summary>
        public static readonly World ChopinOp64 = new World(
            ChopinOp64WorldId, CosmosUniverseId, "chopin_op64_midi_events", 41768425, "world_chopin_waltz64".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, ChopinOp64WorldId, 58, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(1, ChopinOp64WorldId, 59, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(2, ChopinOp64WorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(3, ChopinOp64WorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(4, ChopinOp64WorldId, 56, Level.CameraMovementTypeEnum.Rotate, null, false, 27, 2, 0.5f),
                new Level(5, ChopinOp64WorldId, 59, Level.CameraMovementTypeEnum.Zoom, null, false, 25, 4, 0.5f),
                new Level(6, ChopinOp64WorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(7, ChopinOp64WorldId, 61, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(8, ChopinOp64WorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(9, ChopinOp64WorldId, 57, Level.CameraMovementTypeEnum.None, "skin_12", false, 26, 2, 0.5f)
            }
        );

        /// <summary>
        /// Nine levels, with Zoom only at level 2. It comes just before ChopinOp64 in the Cosmos
        /// array, and that world is also its previousWorld. Flat indices 98 to 106.
        /// </summary>
        public static readonly World TheEntertainer = new World(
            TheEntertainerWorldId, CosmosUniverseId, "the_entertainer_midi_events", 1764385, "world_entertainer".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, TheEntertainerWorldId, 54, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(1, TheEntertainerWorldId, 54, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(2, TheEntertainerWorldId, 58, Level.CameraMovementTypeEnum.Zoom, null, false, 28, 2, 0.5f),
                new Level(3, TheEntertainerWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(4, TheEntertainerWorldId, 59, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(5, TheEntertainerWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(6, TheEntertainerWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(7, TheEntertainerWorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(8, TheEntertainerWorldId, 62, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f)
            },
            previousWorld: ChopinOp64
        );

        /// <summary>
        /// Eleven levels with Reverse camera movement at levels 3 and 6. GetNextWorld returns
        /// TheEntertainer. Its level 0 sits at flat index 87 of the Cosmos universe.
        /// </summary>
        public static readonly World GolliwogsCakeWalk = new World(
            GolliwogsCakeWalkWorldId, CosmosUniverseId, "golliwogs_cakewalk_midi_events", 12467524, "world_golliwogs_cakewalk".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, GolliwogsCakeWalkWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(1, GolliwogsCakeWalkWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(2, GolliwogsCakeWalkWorldId, 59, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(3, GolliwogsCakeWalkWorldId, 57, Level.CameraMovementTypeEnum.Reverse, null, false, 28, 2, 0.5f),
                new Level(4, GolliwogsCakeWalkWorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(5, GolliwogsCakeWalkWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 23, 2, 0.5f),
                new Level(6, GolliwogsCakeWalkWorldId, 59, Level.CameraMovementTypeEnum.Reverse, null, false, 26, 2, 0.5f),
                new Level(7, GolliwogsCakeWalkWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(8, GolliwogsCakeWalkWorldId, 59, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(9, GolliwogsCakeWalkWorldId, 59, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(10, GolliwogsCakeWalkWorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f)
            },
            previousWorld: TheEntertainer
        );

        /// <summary>
        /// Nine levels. Level 1 carries "skin_6" and level 6 uses Rotate. It precedes
        /// GolliwogsCakeWalk in the Cosmos array and names it as previousWorld. The seven worlds
        /// before it hold 78 levels.
        /// </summary>
        public static readonly World PrinceAli = new World(
            PrinceAliWorldId, CosmosUniverseId, "prince_ali_midi_events", 1741852, "world_1001_nights".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, PrinceAliWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(1, PrinceAliWorldId, 57, Level.CameraMovementTypeEnum.None, "skin_6", false, 26, 2, 0.5f),
                new Level(2, PrinceAliWorldId, 58, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(3, PrinceAliWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(4, PrinceAliWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(5, PrinceAliWorldId, 58, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(6, PrinceAliWorldId, 56, Level.CameraMovementTypeEnum.Rotate, null, false, 25, 2, 0.5f),
                new Level(7, PrinceAliWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(8, PrinceAliWorldId, 58, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f)
            },
            previousWorld: GolliwogsCakeWalk
        );

        /// <summary>
        /// Eleven levels built with Direction.Left, using Rotate at levels 4 and 6. GetNextLevel
        /// goes from its level 10 to PrinceAli level 0. Flat indices 67 to 77.
        /// </summary>
        public static readonly World TurkishMarch = new World(
            TurkishMarchWorldId, CosmosUniverseId, "turkish_march_midi_events", 7142554, "world_turkish_march".translate(),
            GameUtils.Direction.Left,
            new Level[]
            {
                new Level(0, TurkishMarchWorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(1, TurkishMarchWorldId, 52, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(2, TurkishMarchWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(3, TurkishMarchWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(4, TurkishMarchWorldId, 56, Level.CameraMovementTypeEnum.Rotate, null, false, 24, 2, 0.5f),
                new Level(5, TurkishMarchWorldId, 59, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(6, TurkishMarchWorldId, 56, Level.CameraMovementTypeEnum.Rotate, null, false, 27, 2, 0.5f),
                new Level(7, TurkishMarchWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(8, TurkishMarchWorldId, 54, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(9, TurkishMarchWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(10, TurkishMarchWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f)
            },
            previousWorld: PrinceAli
        );

        /// <summary>
        /// Eleven entries are not used here: ten levels, with Zoom at levels 2 and 9. The eighth
        /// argument is 3 at levels 3 and 4 and 1 at level 5. Next world is TurkishMarch, and its
        /// levels start at flat index 57.
        /// </summary>
        public static readonly World ALittleSerenade = new World(
            ALittleSerenadeWorldId, CosmosUniverseId, "a_little_serenade_midi_events", 24137542, "world_little_serenade".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, ALittleSerenadeWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(1, ALittleSerenadeWorldId, 50, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(2, ALittleSerenadeWorldId, 53, Level.CameraMovementTypeEnum.Zoom, null, false, 27, 2, 0.5f),
                new Level(3, ALittleSerenadeWorldId, 50, Level.CameraMovementTypeEnum.None, null, false, 26, 3, 0.5f),
                new Level(4, ALittleSerenadeWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 27, 3, 0.5f),
                new Level(5, ALittleSerenadeWorldId, 52, Level.CameraMovementTypeEnum.None, null, false, 27, 1, 0.5f),
                new Level(6, ALittleSerenadeWorldId, 50, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(7, ALittleSerenadeWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(8, ALittleSerenadeWorldId, 54, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(9, ALittleSerenadeWorldId, 55, Level.CameraMovementTypeEnum.Zoom, null, false, 27, 2, 0.5f)
            },
            previousWorld: TurkishMarch
        );

        /// <summary>
        /// Eleven levels with Direction.Left, Zoom at levels 3 and 6 and Rotate at levels 5 and 10.
        /// It precedes ALittleSerenade, which is also its previousWorld. StarWars, Godfather,
        /// SleepingBeauty and IndianaJones hold 46 levels before it.
        /// </summary>
        public static readonly World MomentsMusicaux = new World(
            MomentsMusicauxWorldId, CosmosUniverseId, "moments_musicaux_midi_events", 14245432, "world_musical_moments_3".translate(),
            GameUtils.Direction.Left,
            new Level[]
            {
                new Level(0, MomentsMusicauxWorldId, 47, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(1, MomentsMusicauxWorldId, 50, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(2, MomentsMusicauxWorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(3, MomentsMusicauxWorldId, 52, Level.CameraMovementTypeEnum.Zoom, null, false, 29, 3, 0.5f),
                new Level(4, MomentsMusicauxWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 28, 3, 0.5f),
                new Level(5, MomentsMusicauxWorldId, 49, Level.CameraMovementTypeEnum.Rotate, null, false, 28, 1, 0.5f),
                new Level(6, MomentsMusicauxWorldId, 47, Level.CameraMovementTypeEnum.Zoom, null, false, 29, 2, 0.5f),
                new Level(7, MomentsMusicauxWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(8, MomentsMusicauxWorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(9, MomentsMusicauxWorldId, 52, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(10, MomentsMusicauxWorldId, 53, Level.CameraMovementTypeEnum.Rotate, null, false, 27, 2, 0.5f)
            },
            previousWorld: ALittleSerenade
        );

        /// <summary>
        /// Fourteen levels, the longest Cosmos world, with Rotate at levels 11 and 12. The
        /// constructor call closes on the previousWorld line, unlike most worlds, which changes
        /// nothing. GetNextWorld returns MomentsMusicaux. Flat indices 32 to 45.
        /// </summary>
        public static readonly World IndianaJones = new World(
            IndianaJonesWorldId, CosmosUniverseId, "jones_midi_events", 31425465, "world_lost_temple".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, IndianaJonesWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(1, IndianaJonesWorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(2, IndianaJonesWorldId, 49, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(3, IndianaJonesWorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(4, IndianaJonesWorldId, 50, Level.CameraMovementTypeEnum.None, null, false, 28, 3, 0.5f),
                new Level(5, IndianaJonesWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(6, IndianaJonesWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(7, IndianaJonesWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(8, IndianaJonesWorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(9, IndianaJonesWorldId, 49, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(10, IndianaJonesWorldId, 49, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(11, IndianaJonesWorldId, 46, Level.CameraMovementTypeEnum.Rotate, null, false, 28, 2, 0.5f),
                new Level(12, IndianaJonesWorldId, 49, Level.CameraMovementTypeEnum.Rotate, null, false, 28, 2, 0.5f),
                new Level(13, IndianaJonesWorldId, 52, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f)
            },
            previousWorld: MomentsMusicaux);


        /// <summary>
        /// Eleven levels. Level 4 uses Rotate, and level 8 carries "skin_7" as its fifth argument.
        /// Third in the Cosmos array, after Godfather's 9 levels and StarWars's 12, so its level 0
        /// is flat index 21 and GetNextWorld returns IndianaJones.
        /// </summary>
        public static readonly World SleepingBeauty = new World(
            SleepingBeautyWorldId, CosmosUniverseId, "belle_bois_dormant_midi_events", 21675423, "world_sleeping_beauty".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, SleepingBeautyWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(1, SleepingBeautyWorldId, 44, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(2, SleepingBeautyWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(3, SleepingBeautyWorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(4, SleepingBeautyWorldId, 46, Level.CameraMovementTypeEnum.Rotate, null, false, 30, 2, 0.5f),
                new Level(5, SleepingBeautyWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(6, SleepingBeautyWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(7, SleepingBeautyWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(8, SleepingBeautyWorldId, 46, Level.CameraMovementTypeEnum.None, "skin_7", false, 30, 2, 0.5f),
                new Level(9, SleepingBeautyWorldId, 47, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(10, SleepingBeautyWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f)
            },
            previousWorld: IndianaJones);

        /// <summary>
        /// Nine levels with Rotate at levels 1 and 4 and Zoom at level 7. It precedes
        /// SleepingBeauty in the Cosmos array and names it as previousWorld. Its levels follow
        /// StarWars's 12, spanning flat indices 12 to 20.
        /// </summary>
        public static readonly World Godfather = new World(
            GodfatherWorldId, CosmosUniverseId, "the_god_midi_events", 6512435, "world_mafia".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, GodfatherWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(1, GodfatherWorldId, 47, Level.CameraMovementTypeEnum.Rotate, null, false, 31, 2, 0.5f),
                new Level(2, GodfatherWorldId, 44, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(3, GodfatherWorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(4, GodfatherWorldId, 47, Level.CameraMovementTypeEnum.Rotate, null, false, 30, 2, 0.5f),
                new Level(5, GodfatherWorldId, 50, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f),
                new Level(6, GodfatherWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 33, 2, 0.5f),
                new Level(7, GodfatherWorldId, 50, Level.CameraMovementTypeEnum.Zoom, null, false, 32, 2, 0.5f),
                new Level(8, GodfatherWorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f)
            },
            previousWorld: SleepingBeauty);

        /// <summary>
        /// Twelve levels and first in the Cosmos array, so its level 0 is flat index 0 of that
        /// universe, and that level passes true as its sixth argument. Zoom is used only at level
        /// 5. It is declared last among the Cosmos worlds because it needs Godfather already built.
        /// </summary>
        public static readonly World StarWars = new World(
            StarWarsWorldId, CosmosUniverseId, "stars_midi_events", 6512435, "world_planet_wars".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, StarWarsWorldId, 45, Level.CameraMovementTypeEnum.None, null, true, 30, 2, 0.5f),
                new Level(1, StarWarsWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(2, StarWarsWorldId, 43, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(3, StarWarsWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(4, StarWarsWorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(5, StarWarsWorldId, 52, Level.CameraMovementTypeEnum.Zoom, null, false, 36, 2, 0.5f),
                new Level(6, StarWarsWorldId, 52, Level.CameraMovementTypeEnum.None, null, false, 36, 2, 0.5f),
                new Level(7, StarWarsWorldId, 52, Level.CameraMovementTypeEnum.None, null, false, 36, 2, 0.5f),
                new Level(8, StarWarsWorldId, 43, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(9, StarWarsWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(10, StarWarsWorldId, 47, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(11, StarWarsWorldId, 49, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f)
            },
            previousWorld: Godfather);

        /// <summary>
        /// Eleven worlds holding 117 levels, which is the ComputeTotalNumberOfLevels result. It is
        /// declared before Nebulane but listed after it in AllUniverses, so its index is 2. The
        /// extra argument is a Score.UniverseProgressScore built from ANY_UNIVERSE_ID and 49; what
        /// it checks is up to that type.
        /// </summary>
        public static readonly Universe CosmosUniverse = new Universe(
            CosmosUniverseId, "universe_space_opera".translate(), CosmosUniverseLeaderboardId,
            new World[] { StarWars, Godfather, SleepingBeauty, IndianaJones, MomentsMusicaux, ALittleSerenade, TurkishMarch, PrinceAli, GolliwogsCakeWalk, TheEntertainer, ChopinOp64 },
            new Score.UniverseProgressScore(ANY_UNIVERSE_ID, 49));

        /// <summary>
        /// Twelve levels, last in the Nebulane array and built without previousWorld, so
        /// GetNextWorld returns null and the universe ends after its level 11. Reverse is used at
        /// level 5. The 106 levels before it give it flat indices 106 to 117.
        /// </summary>
        public static readonly World MozartSonataC = new World(
            MozartSonataCWorldId, NebulaneUniverseId, "mozart_sonata_c_midi_events", 1711867, "world_mozart_sonata_c".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, MozartSonataCWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(1, MozartSonataCWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(2, MozartSonataCWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(3, MozartSonataCWorldId, 54, Level.CameraMovementTypeEnum.None, null, false, 23, 2, 0.5f),
                new Level(4, MozartSonataCWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(5, MozartSonataCWorldId, 58, Level.CameraMovementTypeEnum.Reverse, null, false, 27, 2, 0.5f),
                new Level(6, MozartSonataCWorldId, 59, Level.CameraMovementTypeEnum.None, null, false, 23, 3, 0.5f),
                new Level(7, MozartSonataCWorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(8, MozartSonataCWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(9, MozartSonataCWorldId, 58, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(10, MozartSonataCWorldId, 59, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(11, MozartSonataCWorldId, 60, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f)
            });

        /// <summary>
        /// Ten levels. The third argument is 57 at every level, and level 3 carries "skin_4". Level
        /// 9 uses Reverse. GetNextWorld returns MozartSonataC, which is also the previousWorld
        /// here. Flat indices 96 to 105.
        /// </summary>
        public static readonly World VariationsN1 = new World(
            VariationsN1WorldId, NebulaneUniverseId, "variations_n1_midi_events", 1711963, "world_sea_shop".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, VariationsN1WorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(1, VariationsN1WorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 24, 2, 0.5f),
                new Level(2, VariationsN1WorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(3, VariationsN1WorldId, 57, Level.CameraMovementTypeEnum.None, "skin_4", false, 23, 2, 0.5f),
                new Level(4, VariationsN1WorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(5, VariationsN1WorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(6, VariationsN1WorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 23, 3, 0.5f),
                new Level(7, VariationsN1WorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(8, VariationsN1WorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(9, VariationsN1WorldId, 57, Level.CameraMovementTypeEnum.Reverse, null, false, 26, 2, 0.5f)
            },
            previousWorld: MozartSonataC
        );

        /// <summary>
        /// Twelve levels with Reverse at level 4 and Rotate at level 8. It precedes VariationsN1 in
        /// the Nebulane array. Its level 0 is flat index 84, after the 84 levels of the nine worlds
        /// ahead of it.
        /// </summary>
        public static readonly World ThePrincess = new World(
            ThePrincessWorldId, NebulaneUniverseId, "the_princess_midi_events", 1711844, "world_princess".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, ThePrincessWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(1, ThePrincessWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(2, ThePrincessWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(3, ThePrincessWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(4, ThePrincessWorldId, 54, Level.CameraMovementTypeEnum.Reverse, null, false, 26, 2, 0.5f),
                new Level(5, ThePrincessWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(6, ThePrincessWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 26, 3, 0.5f),
                new Level(7, ThePrincessWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(8, ThePrincessWorldId, 54, Level.CameraMovementTypeEnum.Rotate, null, false, 26, 2, 0.5f),
                new Level(9, ThePrincessWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(10, ThePrincessWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(11, ThePrincessWorldId, 57, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f)
            },
            previousWorld: VariationsN1
        );

        /// <summary>
        /// Nine levels mixing three camera movements: Reverse at levels 5 and 8, Zoom at 6 and
        /// Rotate at 7. GetNextLevel goes from its level 8 to ThePrincess level 0. Flat indices 75
        /// to 83.
        /// </summary>
        public static readonly World LaDonaEMobile = new World(
            LaDonaEMobileWorldId, NebulaneUniverseId, "la_dona_e_mobile_midi_events", 17181920, "world_dona_e_mobile".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, LaDonaEMobileWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(1, LaDonaEMobileWorldId, 52, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(2, LaDonaEMobileWorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(3, LaDonaEMobileWorldId, 54, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(4, LaDonaEMobileWorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(5, LaDonaEMobileWorldId, 54, Level.CameraMovementTypeEnum.Reverse, null, false, 28, 2, 0.5f),
                new Level(6, LaDonaEMobileWorldId, 55, Level.CameraMovementTypeEnum.Zoom, null, false, 26, 3, 0.5f),
                new Level(7, LaDonaEMobileWorldId, 55, Level.CameraMovementTypeEnum.Rotate, null, false, 26, 2, 0.5f),
                new Level(8, LaDonaEMobileWorldId, 56, Level.CameraMovementTypeEnum.Reverse, null, false, 26, 2, 0.5f)
            },
            previousWorld: ThePrincess
        );

        /// <summary>
        /// Sixteen levels, the longest Nebulane world, with Rotate at levels 5 and 8. It sits
        /// between BoccheriniMinuetto and LaDonaEMobile in the array and names the latter as
        /// previousWorld. Its levels start at flat index 59.
        /// </summary>
        public static readonly World WaltzOfTheFlowers = new World(
            WaltzOfTheFlowersWorldId, NebulaneUniverseId, "waltz_of_the_flowers_midi_events", 2567142, "world_waltz_of_flowers".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, WaltzOfTheFlowersWorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(1, WaltzOfTheFlowersWorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(2, WaltzOfTheFlowersWorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(3, WaltzOfTheFlowersWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(4, WaltzOfTheFlowersWorldId, 49, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(5, WaltzOfTheFlowersWorldId, 49, Level.CameraMovementTypeEnum.Rotate, null, false, 25, 2, 0.5f),
                new Level(6, WaltzOfTheFlowersWorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 26, 3, 0.5f),
                new Level(7, WaltzOfTheFlowersWorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 26, 2, 0.5f),
                new Level(8, WaltzOfTheFlowersWorldId, 51, Level.CameraMovementTypeEnum.Rotate, null, false, 29, 2, 0.5f),
                new Level(9, WaltzOfTheFlowersWorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(10, WaltzOfTheFlowersWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(11, WaltzOfTheFlowersWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(12, WaltzOfTheFlowersWorldId, 53, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(13, WaltzOfTheFlowersWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(14, WaltzOfTheFlowersWorldId, 55, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(15, WaltzOfTheFlowersWorldId, 56, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f)
            },
            previousWorld: LaDonaEMobile
        );

        /// <summary>
        /// Eight levels, with Rotate only at level 5. GetNextWorld returns WaltzOfTheFlowers. Six
        /// worlds with 51 levels precede it in the Nebulane array.
        /// </summary>
        public static readonly World BoccheriniMinuetto = new World(
            BoccheriniMinuettoWorldId, NebulaneUniverseId, "boccherini_minuetto_midi_events", 195689, "world_boccherini_minuetto".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, BoccheriniMinuettoWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(1, BoccheriniMinuettoWorldId, 46, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(2, BoccheriniMinuettoWorldId, 47, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(3, BoccheriniMinuettoWorldId, 48, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(4, BoccheriniMinuettoWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(5, BoccheriniMinuettoWorldId, 50, Level.CameraMovementTypeEnum.Rotate, null, false, 28, 2, 0.5f),
                new Level(6, BoccheriniMinuettoWorldId, 51, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(7, BoccheriniMinuettoWorldId, 52, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f)
            },
            previousWorld: WaltzOfTheFlowers);

        /// <summary>
        /// Nine levels built with Direction.Left, with Rotate at level 5. It precedes
        /// BoccheriniMinuetto, its previousWorld. Flat indices 42 to 50.
        /// </summary>
        public static readonly World MozartLacrimosa = new World(
            MozartLacrimosaWorldId, NebulaneUniverseId, "mozart_lacrimosa_midi_events", 1859645, "world_mozart_lacrimosa".translate(),
            GameUtils.Direction.Left,
            new Level[]
            {
                new Level(0, MozartLacrimosaWorldId, 44, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(1, MozartLacrimosaWorldId, 44, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(2, MozartLacrimosaWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(3, MozartLacrimosaWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(4, MozartLacrimosaWorldId, 45, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(5, MozartLacrimosaWorldId, 44, Level.CameraMovementTypeEnum.Rotate, null, false, 29, 2, 0.5f),
                new Level(6, MozartLacrimosaWorldId, 47, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(7, MozartLacrimosaWorldId, 49, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(8, MozartLacrimosaWorldId, 49, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f)
            },
            previousWorld: BoccheriniMinuetto);

        /// <summary>
        /// Nine levels with Direction.Left, Zoom at level 2 and Rotate at level 8. Fifth in the
        /// Nebulane array with 33 levels before it, so GetUniverseLevelsUntil(NebulaneUniverseId,
        /// 33) returns 34 levels ending with this world's level 0.
        /// </summary>
        public static readonly World GameOfKings = new World(
            GameOfKingsWorldId, NebulaneUniverseId, "game_of_kings_midi_events", 2167542, "world_game_of_kings".translate(),
            GameUtils.Direction.Left,
            new Level[]
            {
                new Level(0, GameOfKingsWorldId, 41, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(1, GameOfKingsWorldId, 41, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(2, GameOfKingsWorldId, 42, Level.CameraMovementTypeEnum.Zoom, null, false, 29, 3, 0.5f),
                new Level(3, GameOfKingsWorldId, 43, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(4, GameOfKingsWorldId, 43, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(5, GameOfKingsWorldId, 41, Level.CameraMovementTypeEnum.None, null, false, 25, 2, 0.5f),
                new Level(6, GameOfKingsWorldId, 42, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(7, GameOfKingsWorldId, 43, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(8, GameOfKingsWorldId, 44, Level.CameraMovementTypeEnum.Rotate, null, false, 27, 2, 0.5f)
            },
            previousWorld: MozartLacrimosa
        );

        /// <summary>
        /// Eight levels. Level 4 uses Rotate and carries "skin_10" as its fifth argument. It
        /// precedes GameOfKings in the Nebulane array. Flat indices 25 to 32.
        /// </summary>
        public static readonly World LittleMen = new World(
            LittleMenWorldId, NebulaneUniverseId, "little_men_midi_events", 1764325, "world_little_men".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, LittleMenWorldId, 37, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(1, LittleMenWorldId, 37, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(2, LittleMenWorldId, 37, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f),
                new Level(3, LittleMenWorldId, 40, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(4, LittleMenWorldId, 41, Level.CameraMovementTypeEnum.Rotate, "skin_10", false, 29, 2, 0.5f),
                new Level(5, LittleMenWorldId, 37, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(6, LittleMenWorldId, 42, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(7, LittleMenWorldId, 42, Level.CameraMovementTypeEnum.None, null, false, 27, 2, 0.5f)
            },
            previousWorld: GameOfKings
        );

        /// <summary>
        /// Eight levels with Direction.Left and Rotate at level 6. GetNextWorld returns LittleMen.
        /// ChopinWaltzAm's 9 levels and InDreams's 8 come first, so its level 0 is flat index 17.
        /// </summary>
        public static readonly World BeautyAndMonster = new World(
            BeautyAndMonsterWorldId, NebulaneUniverseId, "beauty_and_monster_midi_events", 4128456, "world_beauty_monster".translate(),
            GameUtils.Direction.Left,
            new Level[]
            {
                new Level(0, BeautyAndMonsterWorldId, 34, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f),
                new Level(1, BeautyAndMonsterWorldId, 34, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(2, BeautyAndMonsterWorldId, 36, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(3, BeautyAndMonsterWorldId, 40, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(4, BeautyAndMonsterWorldId, 33, Level.CameraMovementTypeEnum.None, null, false, 29, 2, 0.5f),
                new Level(5, BeautyAndMonsterWorldId, 35, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(6, BeautyAndMonsterWorldId, 38, Level.CameraMovementTypeEnum.Rotate, null, false, 29, 2, 0.5f),
                new Level(7, BeautyAndMonsterWorldId, 40, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f)
            },
            previousWorld: LittleMen
        );

        /// <summary>
        /// Eight levels with Direction.Left and no camera movement at all. Second in the Nebulane
        /// array, after ChopinWaltzAm's 9 levels, so its level 3 maps to flat index 12.
        /// GetNextWorld returns BeautyAndMonster.
        /// </summary>
        public static readonly World InDreams = new World(
            InDreamsWorldId, NebulaneUniverseId, "in_dreams_midi_events", 4127645, "world_in_dreams".translate(),
            GameUtils.Direction.Left,
            new Level[]
            {
                new Level(0, InDreamsWorldId, 33, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f),
                new Level(1, InDreamsWorldId, 33, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f),
                new Level(2, InDreamsWorldId, 32, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(3, InDreamsWorldId, 32, Level.CameraMovementTypeEnum.None, null, false, 28, 2, 0.5f),
                new Level(4, InDreamsWorldId, 34, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(5, InDreamsWorldId, 35, Level.CameraMovementTypeEnum.None, null, false, 30, 2, 0.5f),
                new Level(6, InDreamsWorldId, 36, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f),
                new Level(7, InDreamsWorldId, 36, Level.CameraMovementTypeEnum.None, null, false, 31, 2, 0.5f)
            },
            previousWorld: BeautyAndMonster
        );

        /// <summary>
        /// Nine levels and first in the Nebulane array, so its level 0 is flat index 0 of that
        /// universe. Zoom appears only at level 5. It is declared last among the Nebulane worlds
        /// because it names InDreams as previousWorld.
        /// </summary>
        public static readonly World ChopinWaltzAm = new World(
            ChopinWaltzAmWorldId, NebulaneUniverseId, "chopin_waltz_am_midi_events", 6512435, "world_chopin_waltz_am".translate(),
            GameUtils.Direction.Forward,
            new Level[]
            {
                new Level(0, ChopinWaltzAmWorldId, 26, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f),
                new Level(1, ChopinWaltzAmWorldId, 27, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f),
                new Level(2, ChopinWaltzAmWorldId, 28, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f),
                new Level(3, ChopinWaltzAmWorldId, 28, Level.CameraMovementTypeEnum.None, null, false, 36, 2, 0.5f),
                new Level(4, ChopinWaltzAmWorldId, 27, Level.CameraMovementTypeEnum.None, null, false, 36, 2, 0.5f),
                new Level(5, ChopinWaltzAmWorldId, 29, Level.CameraMovementTypeEnum.Zoom, null, false, 36, 2, 0.5f),
                new Level(6, ChopinWaltzAmWorldId, 30, Level.CameraMovementTypeEnum.None, null, false, 32, 2, 0.5f),
                new Level(7, ChopinWaltzAmWorldId, 32, Level.CameraMovementTypeEnum.None, null, false, 33, 2, 0.5f),
                new Level(8, ChopinWaltzAmWorldId, 33, Level.CameraMovementTypeEnum.None, null, false, 34, 2, 0.5f)
            },
            previousWorld: InDreams);

        /// <summary>
        /// Twelve worlds holding 118 levels. Listed at index 1 of AllUniverses. Like CosmosUniverse
        /// it gets a Score.UniverseProgressScore with ANY_UNIVERSE_ID, here with 19.
        /// </summary>
        public static readonly Universe Nebulane = new Universe(
            NebulaneUniverseId, "universe_nebulane".translate(), NebulaneLeaderboardId,
            new World[]
            {
                ChopinWaltzAm, InDreams, BeautyAndMonster, LittleMen, GameOfKings, MozartLacrimosa, BoccheriniMinuetto, WaltzOfTheFlowers, LaDonaEMobile, ThePrincess, VariationsN1, MozartSonataC
            },
            new Score.UniverseProgressScore(ANY_UNIVERSE_ID, 19));


        /// <summary>
        /// All 38 built-in worlds, including the tutorial one. In this class only GetWorldById
        /// reads the array, so its order affects nothing as long as ids stay unique; with a
        /// duplicate id, the first entry would win. A world left out of this array cannot be found
        /// by id, and GetNextLevel and GetLevelIndexWithinUniverse then throw for its levels even
        /// if its universe lists it.
        /// </summary>
        public static readonly World[] AllWorlds =
        {
            SugarPlumFairy,
            BlueDanube,
            CarmenHabanera,
            FlowerDuet,
            DanceReedPipes,
            ChostakovitchWaltz2,
            MontaguesCapulets,
            ChopinNocturne2,
            MozartSonata283,
            SwanLake,
            MozartQueenOfTheNight,
            MoonLightSonataThree,
            MozartSymphony40,
            BarberOfSeville,

            PompAndCircumstances,

            StarWars,
            Godfather,
            SleepingBeauty,
            IndianaJones,
            MomentsMusicaux,
            ALittleSerenade,
            TurkishMarch,
            PrinceAli,
            GolliwogsCakeWalk,
            TheEntertainer,
            ChopinOp64,

            ChopinWaltzAm,
            InDreams,
            BeautyAndMonster,
            LittleMen,
            GameOfKings,
            MozartLacrimosa,
            BoccheriniMinuetto,
            WaltzOfTheFlowers,
            LaDonaEMobile,
            ThePrincess,
            VariationsN1,
            MozartSonataC,
        };


        /// <summary>
        /// Order fixes the universe indices: Classical 0, Nebulane 1, Cosmos 2. GetFirstUniverseId,
        /// GetUniverseIndexById, GetUniverseIdByIndex and GetUniverseIndexWithinGame all depend on
        /// it, so reordering changes the index each of them reports. readonly fixes only the array
        /// reference; the elements of a public array can still be replaced.
        /// </summary>
        public static readonly Universe[] AllUniverses =
        {
            ClassicalMusicUniverse,
            Nebulane,
            CosmosUniverse
        };

        /// <summary>
        /// Null until something outside this class assigns it. While it is null, GetWorldById
        /// throws for UserMusicWorldId like any unknown id.
        /// </summary>
        public static World currentUserMusicWorld = null;

        /// <summary>
        /// Reached only through GetUniverseById, which returns it for UserMusicUniverseId when it
        /// is non-null. It is not in AllUniverses, so the index helpers throw for it even when it
        /// is set.
        /// </summary>
        public static Universe currentUserMusicUniverse = null;

        public static World GetWorldById(string worldId)
        {
            // Linear scan, so the cost grows with the number of worlds. The first world whose Id
            // equals worldId is returned.
            foreach (var world in AllWorlds)
            {
                if (world.Id.Equals(worldId))
                {
                    return world;
                }
            }
            // Reached only after no built-in world matched. A null worldId also gets here, because
            // Equals(null) is false inside the loop, and it then throws NullReferenceException at
            // this call instead of the ArgumentException below.
            if(worldId.Equals(UserMusicWorldId) && currentUserMusicWorld != null)
            {
                return currentUserMusicWorld;
            }
            // Any other id ends here. GetNextLevel and GetLevelIndexWithinUniverse pass this
            // exception on when a level carries an unknown world id.
            throw new ArgumentException("Unsupported world id. Found: " + worldId);
        }

        public static string GetFirstUniverseId()
        {
            // With the current array this returns ClassicalMusicUniverseId. The tutorial universe
            // can never be returned, since it is not in AllUniverses.
            return AllUniverses[0].Id;
        }

        public static Universe[] GetAllUniverses()
        {
            // The copy has the same length and receives the same references in the same order. A
            // caller that reorders or overwrites entries of the result leaves AllUniverses
            // untouched, but the Universe objects themselves are shared, not cloned.
            Universe[] allUniversesCopy = new Universe[AllUniverses.Length];
            Array.Copy(AllUniverses, allUniversesCopy, AllUniverses.Length);
            return allUniversesCopy;
        }

        public static Universe GetUniverseById(string universeId)
        {
            // TutorialUniverse is outside AllUniverses, so this test is the only route to it.
            // Calling Equals on the constant means a null universeId does not throw at this line;
            // it throws at the user-music check below.
            if(TutorialUniverseId.Equals(universeId))
            {
                return TutorialUniverse;
            }
            // The loop variable is named world but holds a Universe. The first universe with an
            // equal Id is returned.
            foreach (var world in AllUniverses)
            {
                if (world.Id.Equals(universeId))
                {
                    return world;
                }
            }
            // The user-music universe is a last resort: it is returned only for
            // UserMusicUniverseId and only while currentUserMusicUniverse is set. A null
            // universeId reaches this Equals call and throws NullReferenceException.
            if (universeId.Equals(UserMusicUniverseId) && currentUserMusicUniverse != null)
            {
                return currentUserMusicUniverse;
            }
            // ANY_UNIVERSE_ID ends here too, since no universe carries it.
            // ComputeTotalNumberOfLevels, GetNextWorld and GetUniverseLevelsUntil pass this
            // exception on.
            throw new ArgumentException("Unsupported universe id. Found: " + universeId);
        }

        public static int GetUniverseIndexById(string universeId)
        {
            // Counts positions in AllUniverses from 0: CLASSICAL_MUSIC_UNIVERSE gives 0,
            // NEBULANE_UNIVERSE 1 and COSMOS_UNIVERSE 2. The tutorial and user-music ids match
            // nothing and throw.
            int index = 0;
            foreach (var world in AllUniverses)
            {
                if (world.Id.Equals(universeId))
                {
                    return index;
                }
                // Advanced only after a miss, so index always equals the position of the universe
                // under test.
                index++;
            }
            throw new ArgumentException("Unsupported universe id. Found: " + universeId);
        }

        public static string GetUniverseIdByIndex(int universeIndex)
        {
            // Only the upper bound is checked. With three universes, an index of 3 or more throws
            // ArgumentException here, while a negative index passes and then fails on the array
            // access with IndexOutOfRangeException. Count() on the array gives the same value as
            // Length.
            if (universeIndex > AllUniverses.Count() -1) {
                throw new ArgumentException("Invalid universe index");
            }

            // Example: universeIndex 2 returns COSMOS_UNIVERSE. For indices 0 to 2 this is the
            // inverse of GetUniverseIndexById.
            return AllUniverses[universeIndex].Id;
        }

        public static int ComputeTotalNumberOfLevels(string universeId)
        {
            // The universe is resolved through GetUniverseById, so the tutorial id works and
            // yields 3, and an unknown id throws before anything is summed.
            Universe universe = GetUniverseById(universeId);
            World[] worlds = universe.Worlds;
            // Adds up the Levels length of every world. With the arrays above,
            // ClassicalMusicUniverse gives 210, CosmosUniverse 117 and Nebulane 118. A universe
            // with an empty World array would sum to 0.
            return worlds.Sum(world => world.Levels.Length);
        }

        public static Level GetNextLevel(Level level)
        {
            // The level's world is found again through its WorldId, so a Level whose world id
            // matches no world makes this throw ArgumentException.
            World world = GetWorldById(level.WorldId);
            // Assumes level.Index equals the level's position in world.Levels. Every array here
            // keeps that rule by numbering its levels from 0 in order. Example: BlueDanube level 3
            // of 6 passes the test and yields BlueDanube level 4.
            if (level.Index + 1 < world.Levels.Length)
            {
                return world.Levels[level.Index + 1];
            }
            // At a world's last level, the step moves to the following world in the universe's
            // array. Example: BlueDanube level 5 fails the test above, GetNextWorld returns
            // FlowerDuet, and FlowerDuet level 0 is returned.
            World nextWorld = GetNextWorld(world);
            // Null marks the end of a universe: after BarberOfSeville, ChopinOp64, MozartSonataC
            // or PompAndCircumstances. Levels[0] requires the next world to have at least one
            // level, and every world declared here has at least three.
            return (nextWorld != null ? nextWorld.Levels[0] : null);
        }

        public static World GetNextWorld(World world)
        {
            // The universe comes from the world's own UniverseId, not from whichever array lists
            // it, so the two must agree for the search to succeed.
            Universe universe = GetUniverseById(world.UniverseId);
            World[] worlds = universe.Worlds;
            // The loop stops one short of the end. The last world can never match and so yields
            // null, and a one-world universe such as the tutorial skips the loop entirely.
            for(int i = 0; i < worlds.Length - 1; i ++)
            {
                // Matching is by Id, not by reference, so any World object carrying a listed id is
                // located at that id's position.
                if (worlds[i].Id.Equals(world.Id))
                {
                    return worlds[i + 1];
                }
            }
            // Null covers both the last world and a world missing from its universe's array; the
            // caller cannot tell the two apart.
            return null;
        }

        public static int GetLevelIndexWithinUniverse(Level level)
        {
            // Both lookups throw ArgumentException for unknown ids. The universe id read from the
            // world decides which flat sequence the result belongs to.
            World world = GetWorldById(level.WorldId);
            Universe universe = GetUniverseById(world.UniverseId);
            int i = 0;
            // Walks the worlds in array order, keeping in i the total number of levels in all
            // worlds before the current one.
            foreach (World auxWorld in universe.Worlds)
            {
                if (auxWorld.Id.Equals(level.WorldId))
                {
                    // Example in ClassicalMusicUniverse: SugarPlumFairy holds 13 levels and
                    // CarmenHabanera 9, so BlueDanube level 2 maps to 13 + 9 + 2 = 24.
                    // GetUniverseLevelsUntil counts with the same numbering.
                    return i + level.Index;
                }
                // Added only after the id test fails, so the current world's own levels never
                // count toward its own offset.
                i += auxWorld.Levels.Length;
            }
            // Reached when the universe named by the world does not list a world with that id.
            throw new ArgumentException("There are not level corresponding. Found: " + level.Index + " of world " + level.WorldId);
        }

        public static int GetUniverseIndexWithinGame(string universeId)
        {
            // Gives the same index as GetUniverseIndexById for every id, using an indexed loop
            // instead of a separate counter. The tutorial and user-music ids throw here as well.
            for(int i = 0; i < AllUniverses.Length; i ++)
            {
                if (AllUniverses[i].Id.Equals(universeId))
                {
                    return i;
                }
            }
            throw new ArgumentException("Unsupported universe id. Found: " + universeId);
        }

        public static List<Level> GetUniverseLevelsUntil(string universeId, int levelIndex)
        {
            // Levels are appended in play order, world by world, so the list grows until it
            // reaches the level whose flat index equals levelIndex.
            List<Level> levels = new List<Level>();
            // An unknown universe id throws here, before any level is collected.
            Universe universe = GetUniverseById(universeId);
            int i = 0;
            foreach (World world in universe.Worlds)
            {
                foreach(Level level in world.Levels)
                {
                    levels.Add(level);
                    // The check comes after the add, so the target level is included and the list
                    // holds levelIndex + 1 entries. Example: in ClassicalMusicUniverse, levelIndex
                    // 14 returns all 13 SugarPlumFairy levels plus CarmenHabanera levels 0 and 1,
                    // 15 in all.
                    if (i == levelIndex)
                    {
                        return levels;
                    }
                    // i is never reset between worlds, so it matches the flat indices
                    // GetLevelIndexWithinUniverse produces.
                    i++;
                }
            }
            // Reached when levelIndex is negative or not below the universe's level count, for
            // example 210 or more for ClassicalMusicUniverse. Every level of the universe is then
            // returned rather than an error.
            return levels;
        }
    }
}
