/*
 * Reads and writes the key/value rows of the [Parametres] table through the DataBase base class. A
 * single value is fetched by key with ExecuteScalar, the key being the member name of a
 * Parameter.ParameterNames or Parameter.ApplicationParameters value; a whole category is loaded
 * into Parameter objects by the parameterless LoadFromDb, which calls the per-row LoadFromDb for
 * each record. Categories are stored as ParameterCategories member names, written with ToString by
 * insert and selectParamsByCategory and read back by the loader's switch. getScores builds on
 * SelectValueFromKey to read two numeric settings.
 */
using IxneVio;
using PridaTec;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace PrilaDor
{
    public class Parametres_Access : DataBase
    {
        #region private methods
        /**
         * To get the "select" query and load All Parameters.
         * It wiil then return a List of Parameters for this query.
         */
        private List<Parameter> LoadFromDb()
        {
            List<Parameter> LstParameters = new List<Parameter>();
            // One Parameter per record in reader order; a category with no rows gives an empty
            // list.
            foreach (OleDbDataReader Element in ExecuteReader())
            {
                LstParameters.Add(LoadFromDb(Element));
            }
            return LstParameters;
        }

        /**
        * To get the "Select" Query and load each parameter from the records.
        */
        private Parameter LoadFromDb(OleDbDataReader Element)
        {
            Parameter Parameter = new Parameter();

            Parameter.Key = ConvertFromDBVal<string>(Element["paramKey"]);
            Parameter.Value = ConvertFromDBVal<string>(Element["paramValue"]);
            Parameter.DisplayName = ConvertFromDBVal<string>(Element["paramDisplayName"]);
            // No default case: category text outside these six names, or a null, leaves Category
            // at the value a new Parameter holds.
            switch (ConvertFromDBVal<string>(Element["paramCategory"]))
            {
                case "BooleanParameters":
                    {
                        Parameter.Category = Parameter.ParameterCategories.BooleanParameters;
                        break;
                    }
                case "Color":
                    {
                        Parameter.Category = Parameter.ParameterCategories.Color;
                        break;
                    }
                case "Shortcut":
                    {
                        Parameter.Category = Parameter.ParameterCategories.Shortcut;
                        break;
                    }
                case "System":
                    {
                        Parameter.Category = Parameter.ParameterCategories.System;
                        break;
                    }
                case "ValueParameters":
                    {
                        Parameter.Category = Parameter.ParameterCategories.ValueParameters;
                        break;
                    }
                case "Editor":
                    {
                        Parameter.Category = Parameter.ParameterCategories.Editor;
                        break;
                    }
            }
            return Parameter;
        }

        #endregion

        #region Constructors
        public Parametres_Access()
            : base()
        {
        }
        #endregion

        #region Public Methods

        #region SELECT

        /* Returns Value for parameter Key
         * @parameter : ParamKey, is the KEY of the row in [Parametres]
         * @return Value associated with the Key
         * */
        public string SelectValueFromKey(Parameter.ParameterNames ParamKey)
        {
            // Both public overloads turn the enum value into its member name, so the paramKey
            // stored in the table must be spelled exactly like the member to be found.
            return _SelectValueFromKey(ParamKey.ToString());
        }

        public string SelectValueFromKey(Parameter.ApplicationParameters ParamKey)
        {
            return _SelectValueFromKey(ParamKey.ToString());
        }

        private string _SelectValueFromKey(string ParamKey)
        {
            // Only paramValue is selected; a null result is returned as null, and any other result
            // is turned into text with ToString.
            InitializeQuery("SELECT paramValue FROM [Parametres] WHERE paramKey=?");
            Parameters.Add(new DataParameter(DbType.String, ParamKey));

            object ObjVal = ExecuteScalar();
            return ObjVal == null ? null : ObjVal.ToString();
        }

        public void getScores(out double _scoreCorrect, out double _scoreIncorrect)
        {
            // Each score is read as text by its ParameterNames key and converted by
            // Utils.ConversionStringToDouble; both out values are assigned before returning, as C#
            // requires for out parameters.
            _scoreCorrect = Utils.ConversionStringToDouble(SelectValueFromKey(Parameter.ParameterNames.ScoreCorrect));
            _scoreIncorrect = Utils.ConversionStringToDouble(SelectValueFromKey(Parameter.ParameterNames.ScoreIncorrect));
        }

        /**
         *  Return all the paremeters with the wanted category
         * */
        public List<Parameter> selectParamsByCategory(Parameter.ParameterCategories ParamCategory)
        {
            // Sorted by display name, then by key for rows sharing a display name; the category is
            // passed as its member name, the same text insert stores.
            InitializeQuery("SELECT * FROM [Parametres] WHERE paramCategory=? ORDER BY paramDisplayName ASC, paramKey ASC");
            Parameters.Add(new DataParameter(DbType.String, ParamCategory.ToString()));

            return LoadFromDb();
        }
        #endregion

        #region INSERT, UPDATE, DELETE
        /**
         * description: Insert new parameter to Param  
         * returns: NULL
         * */
        public void insert(Parameter oParam)
        {
            // Category is stored with ToString, the form the loader's switch recognises when the
            // row is read back.
            InitializeQuery("INSERT INTO [Parametres]({0}) VALUES({1})");
            Parameters.Add(new DataParameter("paramKey", DbType.String, oParam.Key));
            Parameters.Add(new DataParameter("paramValue", DbType.String, oParam.Value));
            Parameters.Add(new DataParameter("paramCategory", DbType.String, oParam.Category.ToString()));
            Parameters.Add(new DataParameter("paramDisplayName", DbType.String, oParam.DisplayName));
            ExecuteNonQuery();
        }
        /**
         * description: Delete parameter with a given key from Param
         * @parameter: paramKey 
         * returns: NULL
         * */
        public void delete(string ParamKey)
        {
            // Deletes the rows with that key; an unknown key deletes nothing.
            InitializeQuery("DELETE FROM [Parametres] WHERE paramKey=?");
            Parameters.Add(new DataParameter("paramKey", DbType.String, ParamKey));
            ExecuteNonQuery();
        }
        /**
         * description: Update value of parameter with a given key from Param
         * @parameter: paramKey, paramValue
         * returns: NULL
         * */
        public void update(string paramKey, string paramValue)
        {
            // Only paramValue changes; a key with no row updates nothing and does not create one,
            // so a new key needs insert first. The value is added before the key to match the
            // order of the ? markers.
            InitializeQuery("update [Parametres] set paramValue=? where paramKey=?");
            Parameters.Add(new DataParameter("paramValue", DbType.String, paramValue));
            Parameters.Add(new DataParameter("paramKey", DbType.String, paramKey));
            ExecuteNonQuery();
        }

        public void update(Parameter.ParameterNames paramKey, string paramValue)
        {
            // Uses the member name as key, the same form SelectValueFromKey looks up, so a value
            // written here is found there.
            update(paramKey.ToString(), paramValue);
        }

        #endregion
        #endregion
    }
}
