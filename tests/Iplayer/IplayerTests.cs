/*
 * Tests the web-player side: the generated index page, the JSON definition built from a display
 * and its templates, and the XML-to-JSON conversion of a template. Two tests share TemplateXml,
 * which holds two appStyle size entries, one data-source definition, one text object and one
 * canvas. The assertions either read the serialized output back through JObject or cast the
 * converter's nested Dictionary and List results. This pins the exact key names, nesting and value
 * types the player reads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iplayer;
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using Calvora.EvtaVel.Iplayer.XmlToJsonConverterUtil;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests.Iplayer
{
    public class IplayerTests
    {
        /// <summary>
        /// The appStyle pairs become the data's Width and Height, and the definition block becomes
        /// its single DataSource. Only the text and canvas elements turn into layout objects, which
        /// is why the converter test expects exactly two objects.
        /// </summary>
        private const string TemplateXml = "<?xml version=\"1.0\"?><objects>"
            + "<appStyle><property>width</property><value>1920</value></appStyle>"
            + "<appStyle><property>height</property><value>1080</value></appStyle>"
            + "<definition><datasources><dataSource><dataSourceId>weather</dataSourceId><mainDataNode>Days</mainDataNode><itemsPerSlide>3</itemsPerSlide></dataSource></datasources></definition>"
            + "<text><id>title</id><x>10</x><y>20</y><value>Hello</value></text>"
            + "<canvas><id>box</id><graphics><drawRect /></graphics></canvas>"
            + "</objects>";

        [Fact]
        public void IndexPageNamesEveryUrlItWasGiven()
        {
            // Every URL is distinct, so each assertion proves where one argument landed. The
            // styles, scripts and images bases get fixed sub-paths appended to them.
            string page = IplayerIndexCreator.Get("http://127.0.0.1:5000/iplayer.js", "http://127.0.0.1:5000/config.js", "http://127.0.0.1:5000/connection.js",
                "http://127.0.0.1:5000/definition/7", "http://127.0.0.1:5000/data/7", "http://127.0.0.1:5000/styles",
                "http://127.0.0.1:5000/scripts", "http://127.0.0.1:5000/images", "http://127.0.0.1:5001/api", true, 3, 7);

            Assert.Contains("<script src=\"http://127.0.0.1:5000/iplayer.js\">", page);
            Assert.Contains("<script src=\"http://127.0.0.1:5000/config.js\">", page);
            Assert.Contains("<script src=\"http://127.0.0.1:5000/connection.js\">", page);
            Assert.Contains("<script src=\"http://127.0.0.1:5000/definition/7\">", page);
            Assert.Contains("<script src=\"http://127.0.0.1:5000/data/7\">", page);
            Assert.Contains("href=\"http://127.0.0.1:5000/styles/Iplayer/iplayer.css\"", page);
            Assert.Contains("<script src=\"http://127.0.0.1:5000/scripts/jquery/jquery.min.js\">", page);
            Assert.Contains("src=\"http://127.0.0.1:5000/images/EvtaVel-logo.svg\"", page);
            Assert.Contains("_iplayerConfig.ApiConfig.ApiURL =\"http://127.0.0.1:5001/api\";", page);
            // The last argument, 7, is the value written as the display id.
            Assert.Contains("_iplayerConfig.DisplayId =\"7\";", page);
        }

        [Fact]
        public void DefinitionSerializesToTheJsonThePlayerReads()
        {
            // Rotation 90 is carried straight into ScreenSize, and PlayerId 3 reappears as
            // ScreenContent.Id.
            var display = new DisplayDefinition { Id = 7, PlayerId = 3, ResolutionWidth = 1920, ResolutionHeight = 1080, Rotation = 90, Player = new PlayerDefinition { Id = 3 } };
            // The playlist element takes the link's Id (11), not the template's (5), and
            // serializes it as a string.
            display.TemplateLinks.Add(new DisplayTemplateLink { Id = 11, Position = 1, Display = display, Template = new TemplateDefinition { Id = 5, Name = "Welcome", Width = 1920, Height = 1080, Definition = TemplateXml } });

            // PlayerUpgradeSchedule.GetDefault supplies the daily RRULE that is checked under
            // ModelConfig.UpgradeSchedule.
            var definition = new IplayerDefinition(display, new IplayerFilePath { ContentPath = "http://127.0.0.1:5000/content/" }, playerUpgradeSchedule: PlayerUpgradeSchedule.GetDefault());
            var writer = new StringWriter();
            definition.SerializeToJsonStream(writer);
            var json = JObject.Parse(writer.ToString());

            Assert.Equal(1920, (int)json["ScreenSize"]["Width"]);
            Assert.Equal(90, (int)json["ScreenSize"]["Rotation"]);
            Assert.Equal("http://127.0.0.1:5000/content/", (string)json["ModelConfig"]["Path"]["ContentPath"]);
            Assert.Contains("RRULE:FREQ=DAILY", (string)json["ModelConfig"]["UpgradeSchedule"][0]);
            Assert.Equal(3, (long)json["ScreenContent"]["Id"]);
            var clip = json["ScreenContent"]["Playlist"]["Elements"].Single();
            Assert.Equal("11", (string)clip["Id"]);
            Assert.Equal("Welcome", (string)clip["Name"]);
            Assert.Contains(clip["Layout"]["Objects"], o => (string)o["Type"] == "text" && (string)o["Id"] == "title");
            // When AuthorizedUntil is not set it is left out of the JSON entirely, so the indexer
            // returns null.
            Assert.Null(json["AuthorizedUntil"]);
        }

        [Fact]
        public void TemplateXmlConvertsToItsJson()
        {
            var data = new DataInfo();
            // InitialConvert parses the XML first. Converter then fills data, passed by ref, with
            // sizes and data sources, and returns the layout objects as a list of dictionaries.
            List<object> objects = XmlToJsonDefinitionConverter.Converter(XmlToJsonDefinitionConverter.InitialConvert(TemplateXml), ref data);

            Assert.Equal(1920, data.Width);
            Assert.Equal(1080, data.Height);
            var source = Assert.Single(data.DataSource);
            // ItemsPerSlide stays the string "3", while X below is compared as the int 10, so the
            // converter types values per field.
            Assert.Equal(("weather", "Days", "3"), (source.DataSourceId, source.MainDataNode, source.ItemsPerSlide));

            Assert.Equal(2, objects.Count);
            var text = (Dictionary<string, object>)objects.Single(o => (string)((Dictionary<string, object>)o)["Type"] == "text");
            Assert.Equal("title", text["Id"]);
            Assert.Equal(10, text["X"]);
            var canvas = (Dictionary<string, object>)objects.Single(o => (string)((Dictionary<string, object>)o)["Type"] == "canvas");
            // The canvas's drawRect graphics element comes out as DrawType "DrawRect".
            Assert.Equal("DrawRect", canvas["DrawType"]);
        }

        [Fact]
        public void Component_with_a_load_condition_and_a_show_condition_converts_with_both()
        {
            var xml = "<?xml version=\"1.0\"?><objects><canvas><id>box</id><graphics><drawRect /></graphics>"
                + "<conditions><type>loadCondition</type></conditions><conditions><type>showCondition</type></conditions></canvas></objects>";
            var data = new DataInfo();

            // Both conditions elements of one canvas must end up together: Condition is a list
            // whose first entry is itself a list holding the two conditions.
            var canvas = (Dictionary<string, object>)XmlToJsonDefinitionConverter.Converter(XmlToJsonDefinitionConverter.InitialConvert(xml), ref data).Single();

            Assert.Equal(2, ((List<object>)((List<object>)canvas["Condition"])[0]).Count);
        }
    }
}
