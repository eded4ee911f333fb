/*
 * Creates the CountryNames table when it is absent and fills it with localized country names read
 * from Definitions\CountryNames.json next to the running assembly. Install opens one connection
 * from the shared DatabaseStepBase.ConnectionString and runs CreateTable, then InsertValues, on
 * it. Both methods turn any exception into a logged message and a false result. Rows already in
 * the table are left alone, so rerunning setup adds only what is missing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace TORDABEX.LPRExtended.Dashboard.Installer.Steps
{
    class CreateCountryNamesTable : DatabaseStepBase
    {
        #region DefinitonsClasses
        /// <summary>
        /// Shape of the JSON file: Json.NET maps a top-level Names array onto this list, and each
        /// element's ISO2, ISO3, Locale and Name onto NameCountry.
        /// </summary>
        class CountryNames
        {
            public List<NameCountry> Names { get; set; }
        }

        class NameCountry
        {
            public string ISO2 { get; set; }

            public string ISO3 { get; set; }

            public string Locale { get; set; }

            public string Name { get; set; }
        }
        #endregion

        #region Scripts
        /// <summary>
        /// The existence check lets the script run on every install and leaves an existing table,
        /// with its columns and rows, as it is. The key spans ISO2, ISO3 and Locale, so a country
        /// may have one name per locale.
        /// </summary>
        public static string ScriptCreateTable = @"IF (NOT EXISTS (SELECT * 
                                                                FROM INFORMATION_SCHEMA.TABLES 
                                                                WHERE TABLE_SCHEMA = 'dbo' 
                                                                AND  TABLE_NAME = 'CountryNames'))
                                                    BEGIN
                                                        CREATE TABLE [dbo].[CountryNames](
	                                                        [ISO2] [varchar](2) NOT NULL,
	                                                        [ISO3] [varchar](3) NOT NULL,
	                                                        [Locale] [varchar](5) NOT NULL,
	                                                        [Name] [varchar](100) NOT NULL,
                                                            CONSTRAINT [CountryNames_PK] PRIMARY KEY CLUSTERED 
                                                            (
	                                                            [ISO2] ASC,
	                                                            [ISO3] ASC,
	                                                            [Locale] ASC
                                                            )
                                                        )
                                                    END";

        /// <summary>
        /// A row whose key is already there is skipped, so running setup again on a filled table
        /// adds only the missing rows.
        /// </summary>
        public static string InsertData = @"IF NOT EXISTS (SELECT * FROM [dbo].[CountryNames] WHERE ISO2 = @ISO2 AND ISO3 = @ISO3 AND Locale = @LOCALE)
                                            INSERT INTO [dbo].[CountryNames]
                                            (ISO2, ISO3, Locale, Name)
                                            VALUES(@ISO2, @ISO3, @LOCALE, @NAME)";
        #endregion

        /// <summary>
        /// Installs this instance.
        /// </summary>
        internal override bool Install()
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                // Open sits outside the try below, so a failure to connect throws to the caller
                // instead of returning false.
                if (connection != null && connection.State == System.Data.ConnectionState.Closed)
                {
                    connection.Open();
                }
                try
                {
                    // || short-circuits: if the table cannot be created, no inserts are tried.
                    if (!CreateTable(connection) || !InsertValues(connection))
                    {
                        return false;
                    }
                }
                finally
                {
                    // Runs on both the false return and any exception, closing the connection
                    // before the using block disposes it.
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
                    // The script returns no result set, so ExecuteScalar yields null, and that
                    // value is ignored.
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
                // One command is reused for all rows; its parameters are cleared each time so all
                // four are bound again for every row.
                using (SqlCommand command = new SqlCommand(InsertData, currentConnection))
                {
                    // A file without a Names array makes this loop throw, and the catch below
                    // turns that into false like any other error.
                    foreach (var nameCountry in values.Names)
                    {
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@ISO2", nameCountry.ISO2);
                        command.Parameters.AddWithValue("@ISO3", nameCountry.ISO3);
                        command.Parameters.AddWithValue("@LOCALE", nameCountry.Locale);
                        command.Parameters.AddWithValue("@NAME", nameCountry.Name);
                        // Rows go in one at a time with no transaction, so if row 40 fails, rows 1
                        // to 39 stay inserted, the loop stops and the method returns false.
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
        private static CountryNames GetValues()
        {
            // The path is built from the executing assembly's folder, not the working directory,
            // so the Definitions folder must sit beside the installer.
            string json = System.IO.File.ReadAllText(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\Definitions\CountryNames.json");
            return JsonConvert.DeserializeObject<CountryNames>(json);
        }
    }
}
