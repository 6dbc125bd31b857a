/*
 * Reads product modes from the XML file. Each Mode element's Model attribute names a mode, and
 * GetSensorOption turns the matching element's attributes and ReadCmd children into a new
 * WitProductOption. The file is parsed again on every call, so edits show on the next lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Wit.Searcher.Wpf.Searcher.Search.Entity;
using Wit.SDK.Modular.Sensor.Device.Entity;
using Wit.SDK.Utils;
using Wit.IxtaNex.Core.Modular.WitSensor.Entity;

namespace Wit.IxtaNex.Core.Modular.WitSensor.Context
{
    /// <summary>
    /// Reads the product modes from ProductModes.xml, which ships in the program's config folder.
    /// </summary>
    public static class WitSensorUtils
    {
        /// <summary>
        /// 产品模式文件
        /// </summary>
        public static string ProductModeFile { get; } = AppDirectoryUtils.GetConfigDir() + "ProductModes.xml";

        /// <summary>
        /// Each call parses the whole file. A missing or malformed file throws from XDocument.Load.
        /// </summary>
        private static IEnumerable<XElement> LoadModes()
        {
            return XDocument.Load(ProductModeFile).Root.Elements("Mode");
        }

        /// <summary>
        /// The names of all product modes, in file order.
        /// </summary>
        public static List<string> SearchSensor()
        {
            // A Mode with no Model attribute gives a null entry, because casting a missing
            // XAttribute to string yields null.
            return LoadModes().Select(m => (string)m.Attribute("Model")).ToList();
        }

        /// <summary>
        /// A new option for the named mode, or null when no mode has that name.
        /// </summary>
        public static WitProductOption GetSensorOption(string model)
        {
            // The null check stops a null model from matching a Mode that lacks a Model attribute,
            // where both sides would be null.
            XElement mode = LoadModes().FirstOrDefault(m => model != null && (string)m.Attribute("Model") == model);
            if (mode == null) return null;

            WitProductOption option = new WitProductOption();
            option.Model = model;
            // Enum.Parse throws when the Protocol text names no ProtocolType member. The bool and
            // int casts below throw when their attribute is missing.
            option.ProtocolType = (ProtocolType)Enum.Parse(typeof(ProtocolType), (string)mode.Attribute("Protocol"));
            option.ConfiguratorTypeName = (string)mode.Attribute("Configurator");
            option.ConnectionOption.IsMulti = (bool)mode.Attribute("Multi");
            option.ConnectionOption.canOption.IsCan = (bool)mode.Attribute("Can");
            option.ConnectionOption.DefaultId = (int)mode.Attribute("DefaultId");
            option.ConnectionOption.SerialPortOption.DefaultBaud = (int)mode.Attribute("DefaultBaud");
            option.ConnectionOption.SerialPortOption.DTREnable = (bool)mode.Attribute("DTR");
            // Bauds is a comma list: "9600,115200" gives [9600, 115200]. An empty entry, as in
            // "9600,,115200", makes int.Parse throw.
            option.SearcherOption.Bauds = ((string)mode.Attribute("Bauds")).Split(',').Select(int.Parse).ToList();
            // The finder option shares this option's very Searcher and SearcherOption instances,
            // so the bauds set above reach it. Reading option.Searcher here creates the searcher,
            // with ProtocolType already set at this point.
            if ((bool)mode.Attribute("Finder")) option.FinderContextOption = new FinderContextOption() { Searcher = option.Searcher, SearcherOption = option.SearcherOption };
            foreach (XElement cmd in mode.Elements("ReadCmd"))
            {
                option.ReadCmdList.Add(new CmdBean() { sendData = (string)cmd.Attribute("Data"), sendHex = (bool)cmd.Attribute("Hex"), sendNewLine = (bool)cmd.Attribute("NewLine") });
            }
            return option;
        }
    }
}
