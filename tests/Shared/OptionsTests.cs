/*
 * Checks how option objects report changes and survive a round trip through the shared options
 * storage. The first test counts OptionChanged events. A real change raises one with no category,
 * setting an unchanged value raises none, and changes inside BeginUpdate/EndUpdate arrive as one
 * event when the update ends. The second test exports all options to XML, resets them and imports
 * the XML back. It shows that the same options object regains its values with a single change
 * event.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Devart.CodeCompare;
using Devart.Shell.Compare;
using Xunit;

namespace Devart.Tests.Shared
{
    /// <summary>
    /// Runs one at a time with the other tests that use the global options storage.
    /// </summary>
    [Collection("GlobalServices")]
    public class OptionsTests
    {
        [Fact]
        public void AnOptionsChangeRaisesItsEventWithItsCategory()
        {
            var options = new CodeCompareOptions();
            var events = new List<CompareOptionsChangeEventArgs>();
            options.OptionChanged += (sender, e) => events.Add(e);

            options.ActivateAppFromCmdLine = !options.ActivateAppFromCmdLine;
            Assert.Single(events);
            // CodeCompareOptions' setters raise the change with no category.
            Assert.True(events[0].IsCategoryChanged(null));
            // A null category matches a null query but not an arbitrary object.
            Assert.False(events[0].IsCategoryChanged(new object()));

            // Setting the same value is silent; changes inside an update come as one event at its end.
            options.ActivateAppFromCmdLine = options.ActivateAppFromCmdLine;
            options.BeginUpdate();
            options.SetClosingBehavior(true, ClosingBehavior.Hide);
            options.FontSize = 11;
            Assert.Single(events);
            options.EndUpdate();
            // Two changes inside the update add one event, taking the count from 1 to 2.
            Assert.Equal(2, events.Count);
            Assert.Equal(ClosingBehavior.Hide, options.VSClosingBehavior);
        }

        [Fact]
        public void CodeCompareOptionsKeepAChangedOptionThroughTheStorage()
        {
            // The same object is checked after the import, so the import updates it in place
            // rather than replacing it.
            CodeCompareOptions options = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>();
            options.StandaloneClosingBehavior = ClosingBehavior.Tray;
            options.FontSize = 13;

            var saved = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(saved))
            {
                // ExportAll is wrapped in one root element so the output is a single well-formed
                // document.
                writer.WriteStartElement("Settings");
                GlobalServices.OptionsStorage.ExportAll(writer);
                writer.WriteEndElement();
            }

            GlobalServices.OptionsStorage.ResetAll();
            Assert.NotEqual(ClosingBehavior.Tray, options.StandaloneClosingBehavior);
            // After the reset FontSize is null, so only the import can bring 13 back.
            Assert.Null(options.FontSize);

            int changes = 0;
            options.OptionChanged += (sender, e) => changes++;
            using (XmlReader reader = XmlReader.Create(new StringReader(saved.ToString())))
                GlobalServices.OptionsStorage.ImportAll(reader);

            Assert.Same(options, GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>());
            Assert.Equal(ClosingBehavior.Tray, options.StandaloneClosingBehavior);
            Assert.Equal((short?)13, options.FontSize);
            // The import brings back two values yet raises one change event on this object.
            Assert.Equal(1, changes);
        }
    }
}
