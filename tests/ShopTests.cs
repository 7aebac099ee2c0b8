/*
 * Drives the customisation shop from the lobby's ShopButton: buying, selecting and revealing
 * skins, the special tiles that open a page or the gift wheel, and the double-stars offer. Results
 * are read from the profile, the ShopCount text, the visuals a skin dresses, and the clips
 * recorded by the game's AudioSource through Sounds.
 */
using SVGImporter;
using UnityEngine;
using Xunit;

namespace DorreMex.Tests
{
    public class ShopTests : Game
    {
        private AudioSource Sounds => Scene.Game.GetComponent<AudioSource>();

        [Fact]
        public void BuyingAStarSkinSpendsStarsAndDressesTheBallsPanelsAndShopButton()
        {
            LaunchReturning(p => p.AddCurrency(20, true, false));
            Assert.True(Player.Tap("ShopButton"));
            Assert.True(Active("Custo"));
            // The count text shows owned over total, here 2 of 10 before buying.
            Assert.Equal("02 / 10", Find("ShopCount").GetComponent<UnityEngine.UI.Text>().text);

            Assert.True(Player.Tap("Square/Unlock"));

            // The Square skin costs 5 stars, so 20 become 15 and the count goes to 3.
            Assert.Equal(15, Profile.SoftCurrency);
            Assert.Equal("03 / 10", Find("ShopCount").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(Find("UnlockParticles").GetComponent<ParticleSystem>().isPlaying);
            string square = "SquareGraphic";
            // The bought skin becomes current at once and dresses the waiting ball, the shop
            // button's left icon and the left panel.
            Assert.Equal(square, Scene.SpawnZone.GetFirstObject().GetComponent<SVGRenderer>().vectorGraphics.name);
            Assert.Equal(square, Find("ShopButton").transform.Find("Left").GetComponent<SVGImage>().vectorGraphics.name);
            Assert.Equal(square, Scene.Panels.m_LeftPanel.m_Pictogram.vectorGraphics.name);
            Saved(p => Assert.Equal(15, p.SoftCurrency));
        }

        [Fact]
        public void NotEnoughStarsOpensTheStore()
        {
            LaunchReturning(p => p.AddCurrency(4, true, false));
            Player.Tap("ShopButton");

            // With 4 stars, fewer than Square's 5, the tap sends the player to the star store and
            // neither charges nor unlocks anything.
            Player.Tap("Square/Unlock");

            Assert.True(Active("Store"));
            Assert.Equal(4, Profile.SoftCurrency);
            Assert.False(Profile.HasUnlockedObjectSkin("Square"));
        }

        [Fact]
        public void SelectingTheCurrentSkinAgainDoesNothing()
        {
            LaunchReturning(p => p.UnlockObjectSkin("Square"));
            Player.Tap("ShopButton");

            Assert.True(Player.Tap("Square/Select"));
            // The number of clips played after the first select is the baseline; selecting the
            // current skin again must not add one.
            int sounds = Sounds.Played.Count;
            Assert.True(Player.Tap("Square/Select"));

            Assert.Equal(sounds, Sounds.Played.Count);
            Assert.True(Profile.IsCurrentObjectSkin("Square"));
        }

        [Fact]
        public void FacebookSkinOpensItsPageAndUnlocksAfterASecond()
        {
            LaunchReturning();
            Player.Tap("ShopButton");

            // The tap opens the page, but the skin unlocks only after about a second, hence the
            // checks before and after the wait.
            Player.Tap("Like/Unlock");
            Assert.False(Profile.HasUnlockedObjectSkin("Like"));
            Player.Wait(1.1f);

            Assert.Contains("social.example", Application.OpenedURLs[Application.OpenedURLs.Count - 1]);
            Assert.True(Profile.HasUnlockedObjectSkin("Like"));
            Assert.True(Profile.IsCurrentObjectSkin("Like"));
            Assert.Equal("03 / 10", Find("ShopCount").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void WheelSkinTileOpensTheGiftWheel()
        {
            LaunchReturning();
            Player.Tap("ShopButton");

            Player.Tap("Gift/Unlock");

            Assert.True(Active("Wheel"));
            Assert.False(Active("Custo"));
        }

        [Fact]
        public void NewEnvironmentIsRevealedAndSelectedWithItsColours()
        {
            LaunchReturning(p => p.UnlockEnvironmentSkin("Dots"));
            Assert.True(Find("NewEnvironmentLock").activeInHierarchy);
            Player.Tap("ShopButton");
            Player.Tap("EnvironmentsTab");
            // The environments tab keeps its own count, starting at 2 of 10.
            Assert.Equal("02 / 10", Find("ShopCount").GetComponent<UnityEngine.UI.Text>().text);

            Assert.True(Player.Tap("Dots/Locked/Reveal"));
            Player.Wait(0.5f);

            Assert.True(Profile.IsCurrentEnvironmentSkin("Dots"));
            Assert.False(Profile.HasNewEnvironmentSkins());
            Assert.Equal("03 / 10", Find("ShopCount").GetComponent<UnityEngine.UI.Text>().text);
            // Revealing replaces the environment instance rather than adding a second one, and
            // recolours the left ball material.
            Assert.Equal("DotsEnvironment(Clone)", Scene.Game.m_EnvironmentSkinTransform.GetChild(0).name);
            Assert.Equal(1, Scene.Game.m_EnvironmentSkinTransform.childCount);
            Assert.Equal(0.8f, Scene.Game.m_ObjectLeftMaterial.color.g, 0.01f);
            Player.Back();
            // Back on the lobby, the new-environment badge is gone because nothing new remains.
            Assert.False(Find("NewEnvironmentLock").activeInHierarchy);
        }

        [Fact]
        public void DoubleStarsButtonIsHiddenOnceOwned()
        {
            LaunchReturning(p => p.PurchaseStarsDoubled());

            Player.Tap("ShopButton");

            Assert.False(Find("ShopDoubleStarsButton").activeInHierarchy);
        }
    }
}
