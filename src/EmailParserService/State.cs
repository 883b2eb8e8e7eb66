using System;

// Used for data serialization
using System.Xml.Serialization;

namespace EmailParserService
{
    /// <summary>
    /// This class stores the service state, info regarding paths, arguments, and
    /// repeat intervals.
    /// *** Saving/Load changes regarding state: Edit these two methods :Save, Load.
    /// </summary>
    public static class State
    {
        #region Attributes

        /// <summary>
        /// Email and Parser configuration directory path; location where settings files
        /// are kept.
        /// </summary>
        public static string configuration_folder_path = "";

        /// <summary>
        /// Specify whether or not to automatically start processing.
        /// </summary>
        public static bool autorun = false;

        /// <summary>
        /// Specify the interval to repeat automatic processing procedure
        /// </summary>
        public static int autorun_seconds_interval = Int32.MaxValue;

        #endregion

        /// <summary>
        /// Reads the shared settings file into the static fields; any failure is swallowed and
        /// leaves the fields unchanged.
        /// </summary>
        public static void LoadSettings()
        {
            try
            {
                // Load serialized state (settings)
                string file_contents = System.IO.File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\FrozenFrog Software\AutomatedEmailParser\ServiceSettings.xml");

                // Create deserializer object
                XmlSerializer deserializer = new XmlSerializer(typeof(SerializableState));

                // Returns null if the root element is not SerializableState, and then the next
                // line throws into the catch, leaving the defaults.
                SerializableState settings = deserializer.Deserialize(new System.IO.StringReader(file_contents)) as SerializableState;

                // Set the state
                configuration_folder_path = settings.configuration_folder_path;
                // On a missing or unreadable file nothing is assigned, so the defaults stay:
                // autorun false and an interval of Int32.MaxValue seconds.
                autorun = settings.autorun;
                autorun_seconds_interval = settings.autorun_seconds_interval;
            }
            catch
            {
                // If any error occurs, just fail silently.
            }
        }

        /// <summary>
        /// Writes the current static fields to the shared settings file, creating its folders
        /// first; any failure reaches the caller.
        /// </summary>
        public static void SaveSettings()
        {
            // Check for existence/create service configuration directory
            if (!System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\FrozenFrog Software"))
            {
                // Parent must exist before the child folder below; CreateDirectory would
                // create both, the checks are just explicit.
                System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\FrozenFrog Software");
            }
            if (!System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\FrozenFrog Software\AutomatedEmailParser"))
            {
                System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\FrozenFrog Software\AutomatedEmailParser");
            }

            // FileMode.Create truncates an existing file, so a failed Serialize can leave a
            // partial or empty file that LoadSettings then ignores.
            using (System.IO.FileStream save_state = new System.IO.FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\FrozenFrog Software\AutomatedEmailParser\ServiceSettings.xml", System.IO.FileMode.Create))
            {
                XmlSerializer state_serializer = new XmlSerializer(typeof(SerializableState));
                SerializableState current_state = new SerializableState();

                current_state.configuration_folder_path = configuration_folder_path;
                current_state.autorun = autorun;
                current_state.autorun_seconds_interval = autorun_seconds_interval;

                state_serializer.Serialize(save_state, current_state);
            }
        }
    }

    /// <summary>
    /// This is used to serialize to XML and save as an XML file, allowing for this service
    /// to maintain internal state.
    /// </summary>
    public class SerializableState
    {
        /// <summary>
        /// Public fields are what XmlSerializer writes; names become element names, so renaming one
        /// breaks reading existing files.
        /// </summary>
        public string configuration_folder_path;
        public bool autorun;
        public int autorun_seconds_interval;
    }
}
