/*
 * Loads help entries once from the embedded JSON resource HelpContent.json and looks them up by
 * topic name. The static constructor creates the single Instance, whose private constructor reads
 * and deserializes the resource into the content list. GetContent then searches that list in
 * memory, so the resource is read once per process.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.Infrastructure.Help
{
    public class HelpProvider
    {
        /// <summary>
        /// Filled from the resource by LoadContent; the empty list set in the constructor is
        /// replaced by the deserialized one.
        /// </summary>
        private List<HelpContent> content;

        public static HelpProvider Instance;

        static HelpProvider()
        {
            if (Instance == null)
            {
                Instance = new HelpProvider();
            }
        }

        private HelpProvider()
        {
            content = new List<HelpContent>();
            LoadContent();
        }

        /// <summary>
        /// Compares topics case-insensitively by lowering both sides, so "labeleditor" finds
        /// "LabelEditor"; returns null when no entry matches, and the first entry when several do.
        /// </summary>
        public HelpContent GetContent(string topicName)
        {
            return content.FirstOrDefault(x => x.Topic.ToLower() == topicName.ToLower());
        }

        private void LoadContent()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalbeRia.Infrastructure.Resources.Help.HelpContent.json"))
            using (TextReader sr = new StreamReader(stream))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                var serializer = JsonSerializer.Create();
                content = serializer.Deserialize<List<HelpContent>>(reader);
            }
        }
    }
}
