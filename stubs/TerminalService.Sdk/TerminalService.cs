// Stand-in for the maker's terminal-service client (TerminalService.Sdk). The real terminal service is a server that
// commands the tills; here an in-process one keeps the subscriptions, and its plain members let a test or the example
// push a configuration, read or set a configuration value, or create a task, handing each to its subscribers.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TerminalService.Sdk.Interfaces;
using TerminalService.Sdk.Models.Terminals;

namespace TerminalService.Sdk.Interfaces
{
    public interface ITerminalService
    {
        void SubscribeUpdateConfiguration<T>(Action<T> onUpdate);

        void SubscribeUpdateConfigurationValue<T>(Func<T> getValue, Action<T> setValue);

        /// <summary>Hands each task named <paramref name="name"/> to the handler, its payload as JSON.</summary>
        void SubscribeTaskCreated(string name, Action<TerminalTask<string>> onCreated);
    }
}

namespace TerminalService.Sdk.Models.Terminals
{
    public class TerminalTask<T>
    {
        public string Name { get; set; }

        public T Payload { get; set; }
    }
}

namespace TerminalService.Sdk.Extensions
{
    public static class TerminalServiceExtensions
    {
        public static void SubscribeTaskCreated<T>(this ITerminalService terminalService, string name, Action<TerminalTask<T>> onCreated) =>
            terminalService.SubscribeTaskCreated(name, task => onCreated(new TerminalTask<T>
            {
                Name = task.Name,
                Payload = JsonConvert.DeserializeObject<T>(task.Payload)
            }));
    }
}

namespace TerminalService.Sdk
{
    public class InProcessTerminalService : ITerminalService
    {
        private readonly List<Delegate> _configurationSubscribers = new List<Delegate>();
        private readonly List<(Delegate Get, Delegate Set)> _valueSubscribers = new List<(Delegate, Delegate)>();
        private readonly List<(string Name, Action<TerminalTask<string>> OnCreated)> _taskSubscribers = new List<(string, Action<TerminalTask<string>>)>();

        public void SubscribeUpdateConfiguration<T>(Action<T> onUpdate) => _configurationSubscribers.Add(onUpdate);

        public void SubscribeUpdateConfigurationValue<T>(Func<T> getValue, Action<T> setValue) => _valueSubscribers.Add((getValue, setValue));

        public void SubscribeTaskCreated(string name, Action<TerminalTask<string>> onCreated) => _taskSubscribers.Add((name, onCreated));

        /// <summary>Pushes a configuration to every subscriber of its type.</summary>
        public void PushConfiguration<T>(T configuration)
        {
            foreach (var onUpdate in _configurationSubscribers.OfType<Action<T>>())
                onUpdate(configuration);
        }

        /// <summary>Reads the configuration value from the first subscriber of its type.</summary>
        public T GetConfigurationValue<T>() => _valueSubscribers.Select(s => s.Get).OfType<Func<T>>().First()();

        /// <summary>Sets the configuration value through every subscriber of its type.</summary>
        public void SetConfigurationValue<T>(T value)
        {
            foreach (var setValue in _valueSubscribers.Select(s => s.Set).OfType<Action<T>>())
                setValue(value);
        }

        /// <summary>Creates a task: its payload goes as JSON to the subscribers of its name.</summary>
        public void CreateTask(string name, object payload)
        {
            var task = new TerminalTask<string> { Name = name, Payload = JsonConvert.SerializeObject(payload) };
            foreach (var subscriber in _taskSubscribers.Where(s => s.Name == name))
                subscriber.OnCreated(task);
        }
    }
}
