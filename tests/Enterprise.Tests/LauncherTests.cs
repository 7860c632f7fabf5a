using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppConstants;
using Privonex.Startup.BLL;
using Privonex.Startup.Common;
using Privonex.Startup.Model;
using Privonex.Startup.Model.Response;
using Privonex.Startup.MyEnum;
using ServiceClients;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The launcher's three jobs: read its config, check for updates, download and unpack a package.
    /// The update server listens on the launcher's own setting AppConfig.ServerUrl (127.0.0.1).
    /// </summary>
    public class LauncherTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));

        public LauncherTests() { Directory.CreateDirectory(Path.Combine(this._Dir, "config")); }

        public void Dispose() { Directory.Delete(this._Dir, true); }

        private UpdateServer.Server StartServer()
        {
            UpdateServer.Server _Server = new UpdateServer.Server(this._Dir, AppConfig.ServerUrl + "/");
            _Server.Start();
            return _Server;
        }

        [Fact]
        public void LoadConfig_ReadsMainSection_MissingFileGivesNone()
        {
            string _Ini = Path.Combine(this._Dir, "Startup.ini");
            File.WriteAllLines(_Ini, new[] { "[Main]", "StartupName=Main.exe", "StartupLogo=logo.png",
                "ItemList=[{\"ExeName\":\"Privonex.Startup.dll\",\"UpdateTag\":\"main\"}]" });

            ConfigModel _Config = new BConfig().LoadConfig(_Ini);

            Assert.Equal("Main.exe", _Config.StartupName);
            Assert.Equal("logo.png", _Config.StartupLogo);
            // the launcher's own item is added to the listed ones
            Assert.Equal(new[] { "main", AppConfig.DefaultConfig.UpdateTag }, _Config.ItemList.Select(c => c.UpdateTag));
            Assert.Equal("1.0.0.0", _Config.ItemList[0].Version);
            Assert.Null(new BConfig().LoadConfig(Path.Combine(this._Dir, "missing.ini")));
        }

        [Fact]
        public void CheckForUpdates_PicksItemsWhoseServerVersionIsNewer()
        {
            File.WriteAllText(Path.Combine(this._Dir, "config", "newer.json"), "{\"VersionCode\":\"1.10.0.0\",\"UpdateUrlPartial\":\"pkg/newer.tri\"}");
            File.WriteAllText(Path.Combine(this._Dir, "config", "same.json"), "{\"VersionCode\":\"1.9.0.0\"}");
            List<ConfigItem> _Items = new List<ConfigItem>
            {
                new ConfigItem { UpdateTag = "newer", Version = "1.9.0.0" },
                new ConfigItem { UpdateTag = "same", Version = "1.9.0.0" },
                new ConfigItem { UpdateTag = "unknown", Version = "1.0.0.0" },
            };
            // BUpdate's own version rule (private, no WPF in it)
            MethodInfo _IsUpdate = typeof(BUpdate).GetMethod("IsUpdate", BindingFlags.NonPublic | BindingFlags.Static);

            List<string> _Picked = new List<string>();
            string _Url = null;
            using (this.StartServer())
            {
                foreach (ConfigItem _Item in _Items)
                {
                    ApiResult<object> _Result = new ConfigService().RequestConfig(_Item.UpdateTag);
                    if (_Result.Status != EResultStatus.Success) continue;
                    Res_Config _Server = MyJson.Deserialize<Res_Config>(_Result.Body.ToString());
                    if ((bool)_IsUpdate.Invoke(null, new object[] { _Item.Version, _Server.VersionCode }))
                    {
                        _Picked.Add(_Item.UpdateTag);
                        _Url = _Server.UpdateUrlPartial;
                    }
                }
            }

            Assert.Equal(new[] { "newer" }, _Picked);
            Assert.Equal(AppConfig.ServerUrl + "/pkg/newer.tri", _Url);
        }

        [Fact]
        public void Download_UnpacksNewerPackageIntoProgramFolder()
        {
            string _Name = "launcher-test-" + Guid.NewGuid().ToString("N") + ".dat";
            string _Tag = "test-" + Guid.NewGuid().ToString("N");
            string _Source = Directory.CreateDirectory(Path.Combine(this._Dir, "source")).FullName;
            File.WriteAllText(Path.Combine(_Source, _Name), "new build");
            Directory.CreateDirectory(Path.Combine(this._Dir, "pkg"));
            Assert.True(FolderCompression.PackageFolder(_Source, Path.Combine(this._Dir, "pkg", "main.tri"), true));

            string _Target = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _Name);
            try
            {
                UpdateModel _Update = new UpdateModel
                {
                    LocalConfig = new ConfigItem { ExeName = _Name, UpdateTag = _Tag },
                    UpdateConfig = new Res_Config { VersionCode = "2.0.0.0", UpdateUrlPartial = AppConfig.ServerUrl + "/pkg/main.tri" }
                };
                long _Read = 0;
                using (this.StartServer())
                {
                    Assert.True(new BDownload(_Update, (c, read, total) => _Read = read).Download());
                }

                Assert.Equal("new build", File.ReadAllText(_Target));
                Assert.Equal(new FileInfo(Path.Combine(this._Dir, "pkg", "main.tri")).Length, _Read);
                Assert.False(File.Exists(Path.Combine(AppConfig.DataFilePath, _Tag)));
            }
            finally
            {
                File.Delete(_Target);
                if (Directory.Exists(AppConfig.DataFilePath) && !Directory.EnumerateFileSystemEntries(AppConfig.DataFilePath).Any())
                {
                    Directory.Delete(AppConfig.DataFilePath);
                }
            }
        }
    }
}
