/*
 * Reads and writes parameters through a Parametres_Access object. getValue looks a value up by
 * either enum key type, and the enum Update overloads pass the key's name to the string overload.
 * The two NbSecondes properties are read once and kept for each controller instance.
 */
using System;
using System.Collections.Generic;
using PridaTec;
using PrilaDor;

namespace ZalraNex
{
    public class ParameterController
    {
        private Parametres_Access _dataManager;
        private int? _nbSecondes_AvanceRapide;
        private int? _nbSecondes_RetourRapide;

        public ParameterController()
        {
            this._dataManager = new Parametres_Access();
        }

        public string getValue(Parameter.ParameterNames Parameter)
        {
            return this._dataManager.SelectValueFromKey(Parameter);
        }

        public string getValue(Parameter.ApplicationParameters Parameter)
        {
            return this._dataManager.SelectValueFromKey(Parameter);
        }

        public void getScores(out double ScoreCorrect, out double ScoreIncorrect)
        {
           this._dataManager.getScores(out ScoreCorrect, out ScoreIncorrect);
        }

        public List<Parameter> getParametersByCategory(Parameter.ParameterCategories Category)
        {
            return this._dataManager.selectParamsByCategory(Category);
        }

        public int? NbSecondes_AvanceRapide
        {
            get
            {
                if (this._nbSecondes_AvanceRapide == null)
                {
                    // Convert.ToInt32 turns a null value into 0, which is then kept; non-numeric
                    // text throws. Assigning null makes the next read load the value again.
                    this._nbSecondes_AvanceRapide = Convert.ToInt32(this.getValue(Parameter.ParameterNames.NbSeconceAvanceRapide));
                }
                return this._nbSecondes_AvanceRapide;
            }
            set
            {
                this._nbSecondes_AvanceRapide = value;
            }
        }

        public int? NbSecondes_RetourRapide
        {
            get
            {
                if (this._nbSecondes_RetourRapide == null)
                {
                    this._nbSecondes_RetourRapide = Convert.ToInt32(this.getValue(Parameter.ParameterNames.NbSeconceRetourRapide));
                }
                return this._nbSecondes_RetourRapide;
            }
            set
            {
                this._nbSecondes_RetourRapide = value;
            }
        }
        public void Insert(Parameter oParam)
        {
           _dataManager.insert(oParam);
        }
        /// <summary>
        /// Updates do not refresh the NbSecondes values of this instance, and Context.Parameters
        /// keeps returning its stored value until ClearParameters is called.
        /// </summary>
        public void Update(string ParamKey, string ParamValue)
        {
           _dataManager.update(ParamKey, ParamValue);
        }
        public void Update(Parameter.ParameterNames ParamKey, string ParamValue)
        {
            // Sends the enum name as the key, e.g. NbSeconceAvanceRapide becomes
            // "NbSeconceAvanceRapide".
            Update(ParamKey.ToString(), ParamValue);
        }
       
        public void Update(Parameter.ApplicationParameters ParamKey, string ParamValue)
        {
            Update(ParamKey.ToString(), ParamValue);
        }

        public void Delete(string ParamKey)
        {
            _dataManager.delete(ParamKey);
        }
    }
}
