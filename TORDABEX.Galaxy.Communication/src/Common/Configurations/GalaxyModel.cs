using System;
using System.Collections.Generic;
using static TORDABEX.Galaxy.Common.Configurations.GalaxyModelsConfigurations;

namespace TORDABEX.Galaxy.Common.Configurations
{
    public static class GalaxyModelsConfigurations
    {
        public enum GalaxyModelCodes
        {
            SP20,
            Galaxy500,
            Galaxy1000,
            Galaxy2000,
            Galaxy3000,
            Flex8,
            Flex20,
            Flex50,
        }
    }

    /// <summary>The zones and outputs of a panel model, by address, and the numbers the panel gives them.</summary>
    public interface IGalaxyModel
    {
        List<string> GetZones();

        List<string> GetOutputs();

        /// <summary>The zone's number in the panel's answers; switchRIO: the panel counts from 0.</summary>
        int ConvertZoneIdToNumber(string zoneId, bool switchRIO);

        int ConvertOutputIdToNumber(string outputId, bool switchRIO);
    }

    /// <summary>
    /// A panel model as the RIOs (remote input/output modules) it addresses: 16 on each line, 8
    /// zones and 4 outputs on each. The address of a zone or output is line, RIO and its place on
    /// the RIO, e.g. "1021" line 1, RIO 02, zone 1; the panel numbers them in that order.
    /// </summary>
    public class GalaxyModel : IGalaxyModel
    {
        private const int RIOS_PER_LINE = 16;
        private const int ZONES_PER_RIO = 8;
        private const int OUTPUTS_PER_RIO = 4;

        /// <summary>The RIOs of each model: its zones (from its name) on whole RIOs, four lines at most.</summary>
        private static readonly Dictionary<GalaxyModelCodes, int> riosOfModel = new Dictionary<GalaxyModelCodes, int>
        {
            { GalaxyModelCodes.SP20, 3 },
            { GalaxyModelCodes.Galaxy500, 63 },
            { GalaxyModelCodes.Galaxy1000, 64 },
            { GalaxyModelCodes.Galaxy2000, 64 },
            { GalaxyModelCodes.Galaxy3000, 64 },
            { GalaxyModelCodes.Flex8, 1 },
            { GalaxyModelCodes.Flex20, 3 },
            { GalaxyModelCodes.Flex50, 7 },
        };

        private readonly int rios;

        private GalaxyModel(int rios)
        {
            this.rios = rios;
        }

        public static IGalaxyModel GetModel(GalaxyModelCodes modelCode)
        {
            return new GalaxyModel(riosOfModel[modelCode]);
        }

        /// <summary>The model of a GalaxyModelCodes name.</summary>
        public static IGalaxyModel GetModel(string modelCode)
        {
            return GetModel((GalaxyModelCodes)Enum.Parse(typeof(GalaxyModelCodes), modelCode));
        }

        public List<string> GetZones()
        {
            return Addresses(ZONES_PER_RIO);
        }

        public List<string> GetOutputs()
        {
            return Addresses(OUTPUTS_PER_RIO);
        }

        /// <summary>An address the model doesn't have gives a number below the first.</summary>
        public int ConvertZoneIdToNumber(string zoneId, bool switchRIO)
        {
            return GetZones().IndexOf(zoneId) + (switchRIO ? 0 : 1);
        }

        public int ConvertOutputIdToNumber(string outputId, bool switchRIO)
        {
            return GetOutputs().IndexOf(outputId) + (switchRIO ? 0 : 1);
        }

        private List<string> Addresses(int perRio)
        {
            var addresses = new List<string>();
            for (int rio = 0; rio < rios; rio++)
                for (int place = 1; place <= perRio; place++)
                    addresses.Add($"{rio / RIOS_PER_LINE + 1}{rio % RIOS_PER_LINE:00}{place}");
            return addresses;
        }
    }
}
