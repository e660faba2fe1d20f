using System.Linq;
using meldenex.control;
using meldenex.industry;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HelpTests
    {
        [Fact]
        public void HelpShowsOnePageAtATimeAndTheInfoWindowsOpen()
        {
            var game = Play.Start();
            Play.Click(game.uiGame.taskOverlays.Tutorial.Skip);
            var help = game.uiGame.help;
            Play.Click(game.uiGame.openHelp);
            Assert.True(help.gameObject.activeInHierarchy);
            var toggles = new[] { help.HowToPlay, help.Hints, help.MainScreen, help.Create, help.Extractor, help.Factory, help.Transportation, help.Cities, help.Warehouse, help.Progress };
            var pages = new[] { help.PageHowToPlay, help.PageHints, help.PageMainScreen, help.PageCreate, help.PageExtractor, help.PageFactory, help.PageTransportation, help.PageCities, help.PageWarehouse, help.PageProgress };
            Assert.Equal(new[] { 0 }, Enumerable.Range(0, pages.Length).Where(p => pages[p].activeInHierarchy));

            foreach (int i in new[] { 9, 3, 0, 9 }.Concat(Enumerable.Range(0, toggles.Length)))
            {
                Assert.True(toggles[i].gameObject.activeInHierarchy);
                toggles[i].isOn = !toggles[i].isOn; // a tap
                Assert.Equal(new[] { i }, Enumerable.Range(0, pages.Length).Where(p => pages[p].activeInHierarchy));
            }
            Play.Click(help.Close);
            Assert.False(help.gameObject.activeSelf);

            Play.Click(game.uiGame.Keys);
            Assert.True(game.uiGame.keyInfo.gameObject.activeSelf);
            Assert.Equal("From each City you get +1 Key when completing the first " + Metropolis.KeyLevel1 + " City Quests and +1 Key at " + Metropolis.KeyLevel2 + " City Quests!", game.uiGame.keyInfo.title.text);
            Play.Click(game.uiGame.keyInfo.close);
            Assert.False(game.uiGame.keyInfo.gameObject.activeSelf);

            Play.Click(game.uiGame.NoSpecialCashButton);
            Assert.True(game.uiGame.NoSpecialCashInfo.gameObject.activeSelf);
            Play.Click(game.uiGame.NoSpecialCashInfo.close);
            Assert.False(game.uiGame.NoSpecialCashInfo.gameObject.activeSelf);
        }
    }
}
