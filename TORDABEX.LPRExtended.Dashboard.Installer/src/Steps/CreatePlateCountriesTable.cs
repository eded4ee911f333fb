/*
 * Creates the PlateCountries table when it is absent and fills it with plate-to-country entries
 * read from Definitions\PlateCountries.json beside the running assembly. Install opens one
 * connection from the shared DatabaseStepBase.ConnectionString and runs CreateTable, then
 * InsertValues, stopping after the first false. Each method logs any exception and returns false.
 * Plates already stored are left untouched, so setup can run again.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace TORDABEX.LPRExtended.Dashboard.Installer.Steps
{
    class CreatePlateCountriesTable : DatabaseStepBase
    {
        #region DefinitonsClasses
        /// <summary>
        /// Json.NET maps the file's top-level Countries array here; an element may omit ISO2 or
        /// ISO3, which leaves them null.
        /// </summary>
        class PlateCountries
        {
            public List<PlateCountry> Countries { get; set; }
        }

        class PlateCountry
        {
            public string Plate { get; set; }
            public string Country { get; set; }
            public string ISO2 { get; set; }
            public string ISO3 { get; set; }
        }
        #endregion

        #region Scripts
        /// <summary>
        /// Only Plate is the key, limited to 10 characters; ISO2 and ISO3 allow NULL for entries
        /// without codes. The existence check keeps an existing table and its data as they are.
        /// </summary>
        public static string ScriptCreateTable = @"IF (NOT EXISTS (SELECT * 
                                                                FROM INFORMATION_SCHEMA.TABLES 
                                                                WHERE TABLE_SCHEMA = 'dbo' 
                                                                AND  TABLE_NAME = 'PlateCountries'))
                                                    BEGIN
                                                        CREATE TABLE [dbo].[PlateCountries](
	                                                        [Plate] [varchar](10) NOT NULL,
	                                                        [Country] [varchar](100) NOT NULL,
	                                                        [ISO2] [varchar](2) NULL,
	                                                        [ISO3] [varchar](3) NULL,
                                                            CONSTRAINT [PlateCountries_PK] PRIMARY KEY CLUSTERED 
                                                            (
	                                                            [Plate] ASC
                                                            )
                                                        )
                                                    END";

        /// <summary>
        /// A plate already there is skipped, so running setup again on a filled table adds only the
        /// missing plates.
        /// </summary>
        public static string InsertData = @"IF NOT EXISTS (SELECT * FROM [dbo].[PlateCountries] WHERE Plate = @PLATE)
                                            INSERT INTO [dbo].[PlateCountries]
                                            (Plate, Country, ISO2, ISO3)
                                            VALUES(@PLATE, @COUNTRY, @ISO2, @ISO3)";
        #endregion

        /// <summary>
        /// Installs this instance.
        /// </summary>
        internal override bool Install()
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                // Opening happens outside the try, so a connection failure throws to the caller
                // rather than returning false.
                if (connection != null && connection.State == System.Data.ConnectionState.Closed)
                {
                    connection.Open();
                }
                try
                {
                    if (!CreateTable(connection) || !InsertValues(connection))
                    {
                        return false;
                    }
                }
                finally
                {
                    // Runs whether the body returned false or threw, before the using block
                    // disposes the connection.
                    if (connection != null && connection.State != System.Data.ConnectionState.Closed)
                    {
                        connection.Close();
                    }
                }
            }
            return true;
        }

        public static bool CreateTable(SqlConnection currentConnection)
        {
            try
            {
                using (SqlCommand command = new SqlCommand(ScriptCreateTable, currentConnection))
                {
                    // The script yields no rows, so ExecuteScalar's null result is discarded.
                    command.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                return false;
            }
            return true;
        }

        public static bool InsertValues(SqlConnection currentConnection)
        {
            try
            {
                var values = GetValues();
                using (SqlCommand command = new SqlCommand(InsertData, currentConnection))
                {
                    // A file without a Countries array makes this loop throw, and the catch turns
                    // that into false.
                    foreach (var plate in values.Countries)
                    {
                        // Clearing and re-adding keeps a single command for all rows while binding
                        // fresh values each time.
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@PLATE", plate.Plate);
                        command.Parameters.AddWithValue("@COUNTRY", plate.Country);
                        // A parameter whose value is null counts as not supplied, so missing codes
                        // are sent as DBNull.Value; a plate with no ISO2, for example, is stored
                        // with ISO2 NULL.
                        command.Parameters.AddWithValue("@ISO2", plate.ISO2 == null ? DBNull.Value : (object) plate.ISO2);
                        command.Parameters.AddWithValue("@ISO3", plate.ISO3 == null ? DBNull.Value : (object) plate.ISO3);
                        // There is no transaction: when one row fails, the rows before it stay
                        // inserted and the rest are not tried.
                        command.ExecuteScalar();
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <returns></returns>
        private static PlateCountries GetValues()
        {
            // Reads the file relative to the installer assembly's folder, not the current
            // directory.
            string json = System.IO.File.ReadAllText(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\Definitions\PlateCountries.json");
            return JsonConvert.DeserializeObject<PlateCountries>(json);
        }
    }
}
