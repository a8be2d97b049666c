// Stand-in for the maker's SDK (Plugin.Sdk): configuration kept in a file of the terminal's configuration folder,
// cached in an IAppCache; the remote one is a JSON file that the terminal service also pushes, published on Changed.
using System;
using System.IO;
using System.Reactive.Subjects;
using System.Xml.Serialization;
using LazyCache;
using Newtonsoft.Json;
using Plugin.Sdk.Configs;
using Plugin.Sdk.Models;
using Serilog;
using TerminalService.Sdk.Interfaces;

namespace Plugin.Sdk.Models
{
    public class GeneralTerminalInfo
    {
        public GeneralTerminalInfo(string configurationFolder) => ConfigurationFolder = configurationFolder;

        public string ConfigurationFolder { get; }
    }
}

namespace Plugin.Sdk.Configs
{
    /// <summary>A configuration kept as XML in ConfigFileName; a missing file is written with GetDefaultConfig().</summary>
    public abstract class ConfigurationService<T> where T : class
    {
        private readonly GeneralTerminalInfo _terminalInfo;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;

        protected ConfigurationService(GeneralTerminalInfo generalTerminalInfo, IAppCache appCache, ILogger logger)
        {
            _terminalInfo = generalTerminalInfo;
            _appCache = appCache;
            _logger = logger;
        }

        protected abstract T GetDefaultConfig();

        protected abstract string ConfigFileName { get; }

        private string ConfigFilePath => Path.Combine(_terminalInfo.ConfigurationFolder, ConfigFileName);

        public T Get() => _appCache.GetOrAdd(ConfigFileName, () =>
        {
            if (File.Exists(ConfigFilePath))
                return Read(ConfigFilePath);

            _logger?.Information("No {File}: writing the default configuration", ConfigFileName);
            var config = GetDefaultConfig();
            Store(config);
            return config;
        });

        public virtual void Save(T config)
        {
            Store(config);
            _appCache.Add(ConfigFileName, config);
            _logger?.Information("Configuration {File} saved", ConfigFileName);
        }

        private void Store(T config)
        {
            Directory.CreateDirectory(_terminalInfo.ConfigurationFolder);
            Write(ConfigFilePath, config);
        }

        protected virtual T Read(string path)
        {
            using var stream = File.OpenRead(path);
            return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        protected virtual void Write(string path, T config)
        {
            using var stream = File.Create(path);
            new XmlSerializer(typeof(T)).Serialize(stream, config);
        }
    }
}

namespace Plugin.Sdk.Services
{
    /// <summary>A configuration kept as JSON, taken also from the terminal service; each saved one is published on Changed.</summary>
    public abstract class RemoteConfigurationService<T> : ConfigurationService<T> where T : class
    {
        private readonly Subject<T> _changed = new Subject<T>();

        protected RemoteConfigurationService(ITerminalService terminalService, GeneralTerminalInfo generalTerminalInfo, IAppCache appCache, ILogger logger)
            : base(generalTerminalInfo, appCache, logger)
        {
            terminalService.SubscribeUpdateConfiguration<T>(Save);
        }

        public IObservable<T> Changed => _changed;

        public override void Save(T config)
        {
            base.Save(config);
            _changed.OnNext(config);
        }

        protected override T Read(string path) => JsonConvert.DeserializeObject<T>(File.ReadAllText(path));

        protected override void Write(string path, T config) =>
            File.WriteAllText(path, JsonConvert.SerializeObject(config, Formatting.Indented));
    }
}
