namespace RegisterFilter.Properties {
    
    internal sealed partial class Settings {
        
        public Settings() {
            // Mono's settings provider saves a value that was never set as empty text, which is
            // then read in place of its default; setting each value to itself before a save
            // keeps the defaults.
            this.SettingsSaving += (sender, e) => {
                foreach (global::System.Configuration.SettingsProperty property in this.Properties) {
                    this[property.Name] = this[property.Name];
                }
            };
        }
    }
}
