/*
 * Constructs the plug-in itself over a fresh till and checks that the settings menu button and
 * both configuration files exist afterwards. On Mono the constructor may throw at its WPF part,
 * and the checks still hold because those steps come before it.
 */
using System;
using System.IO;
using Xunit;

namespace Plugin.App.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_LoadsConfigurationAndAddsSettingsButtonBeforeTheWpfPart()
        {
            using var till = new Till();

            MiniCallCenterPlugin plugin = null;
            try
            {
                plugin = new MiniCallCenterPlugin();
            }
            catch (Exception) when (Type.GetType("Mono.Runtime") != null)
            {
                // Mono has no WPF: the start stops at its WPF part
            }

            Assert.Contains("Настройки Mini Call Center", till.Host.MenuButtons.Keys);
            Assert.True(File.Exists(Path.Combine(till.Host.ConfigsDirectory, "mcc_config.xml")));
            Assert.True(File.Exists(Path.Combine(till.Host.ConfigsDirectory, "mcc_config.json")));
            // plugin stays null when the constructor threw, so the null-conditional skips
            // disposal.
            plugin?.Dispose();
        }
    }
}
