/*
 * Checks the main program's saved settings, its file cache and its split logging, each by reading
 * back what was written.
 */
using Britelix.Applications.Rpa;
using Britelix.Core;
using Britelix.Main;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Britelix.Tests
{
    public class MainProgramTests
    {
        [Fact]
        public async Task AdsorptionListIsTheEmbeddedOneWithSavedChoicesLaidOver()
        {
            MainConfig.Config.Adsorption = new List<AdsorptionItem> { new AdsorptionItem { Id = "WeChat", OpenAdsorption = false } };
            MainConfig.SaveChange();
            // Clearing the cached config makes the next read load the saved file. The merge then
            // sees WeChat off, while WXWork keeps its embedded default of on.
            MainConfig._Config = null;

            var items = await MainConfig.GetAdsorptionItemSettingAsync();
            Assert.False(items.Single(x => x.Id == "WeChat").OpenAdsorption);
            Assert.True(items.Single(x => x.Id == "WXWork").OpenAdsorption);
        }

        [Fact]
        public void FileCacheGivesBackWhatWasSetAndDefaultWhenMissing()
        {
            var name = Guid.NewGuid().ToString("N");
            // A fresh name has no cache yet, so GetCache gives null. Separate instances with one
            // name share what was set.
            Assert.Null(new FileCache<List<int>>(name).GetCache());
            new FileCache<List<int>>(name).SetCache(new List<int> { 1, 2 });
            Assert.Equal(new List<int> { 1, 2 }, new FileCache<List<int>>(name).GetCache());
        }

        [Fact]
        public void ModuleLinesGoToTheModuleLogToo()
        {
            var main = Guid.NewGuid().ToString("N");
            var module = Guid.NewGuid().ToString("N");
            Log.Information(main);
            AppLog.LogConsole(module);

            Assert.Contains(main, Stub.ReadLog("log"));
            Assert.Contains(module, Stub.ReadLog("log"));
            Assert.Contains(module, Stub.ReadLog("rpa"));
            // Lines written through Log go only to the main log, while AppLog.LogConsole lines go
            // to both the main log and the rpa log.
            Assert.DoesNotContain(main, Stub.ReadLog("rpa"));
        }
    }
}
