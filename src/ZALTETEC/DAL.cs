/*
 * Runs MySQL stored procedures with the connection string named ZALTETEC in the application's
 * configuration. Each call opens its own connection, which is closed when its using block ends.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace ZALTETEC
{
    public class DAL
    {
        private readonly string connectionString = ConfigurationManager.ConnectionStrings["ZALTETEC"].ConnectionString;

        public int execute_sprc_with_return(string procedure, Hashtable parameters)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                // ExecuteScalar gives the first column of the first row. No rows gives null, which
                // Convert.ToInt32 turns into 0; a DBNull value throws InvalidCastException.
                return Convert.ToInt32(Command(connection, procedure, parameters).ExecuteScalar());
            }
        }

        public void execute_sprc(string procedure, Hashtable parameters)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                Command(connection, procedure, parameters).ExecuteNonQuery();
            }
        }

        private MySqlCommand Command(MySqlConnection connection, string procedure, Hashtable parameters)
        {
            // The connection is opened here, so callers pass it unopened and must run the command
            // before their using block disposes it.
            connection.Open();
            MySqlCommand command = new MySqlCommand(procedure, connection);
            command.CommandType = CommandType.StoredProcedure;
            foreach (DictionaryEntry parameter in parameters)
            {
                // Each key is cast to string, so a non-string key throws InvalidCastException; a
                // null Hashtable throws in the foreach.
                command.Parameters.AddWithValue((string)parameter.Key, parameter.Value);
            }
            return command;
        }
    }
}
