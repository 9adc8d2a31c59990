using System;
using System.Collections.Generic;

namespace SELLELIN
{
    /// <summary>
    /// Gestion de la file d'attente des fichiers à envoyer à IXVEREX
    /// </summary>
    internal class FileAttente
    {
        /// <summary>
        /// Liste des fichiers en attente
        /// </summary>		
        private static List<ElementFileAttente> _liste;
        private List<ElementFileAttente> _listeElemRelancesAuto;
        private ElementFileAttente _currentElem;
        private SRAP _srap;
        private bool _bTraitementEnCours;

        /// <summary>
        /// Instance du singleton
        /// </summary>
        private static FileAttente _Instance;
        /// <summary>
        /// Retourne l'instance du singleton
        /// </summary>
        internal static FileAttente Instance
        {
            get
            {
                // The first access creates the instance without any check; any later access before
                // Initialize throws.
                if (_Instance == null)
                {
                    _Instance = new FileAttente();
                }
                else if (_liste == null)
                {
                    throw new Exception("Erreur FileAttente : l'instance n'a pas été initialisée");
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Rend cette classe inaccessible
        /// </summary>
        internal FileAttente()
        {
        }

        /// <summary>
        /// Initialisation de la file d'attente
        /// </summary>
        internal void Initialize(SRAP srap)
        {
            _liste = new List<ElementFileAttente>();
            _listeElemRelancesAuto = new List<ElementFileAttente>();
            _bTraitementEnCours = false;
            _srap = srap;
            _currentElem = null;
            return;
        }



        /// <summary>
        /// Ajoute un nouveau fichier en attente
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="messageErreur"></param>
        /// <returns></returns>
        public bool ajouterALaFileAttente(ElementFileAttente elem, out string messageErreur, bool bAuto = false)
        {
            messageErreur = "";
            ElementFileAttente elemRelanceAuto = null;
            bool bRelancer = true;
            // verifie si element ne viendrait pas de la liste _listeElemRelancesAuto
            for (int i = 0; i < _listeElemRelancesAuto.Count && elemRelanceAuto == null; i++)
            {
                // Elements are matched by reference, not by cmp, so only the same object counts as
                // a previous retry.
                if (elem == _listeElemRelancesAuto[i])
                {
                    elemRelanceAuto = _listeElemRelancesAuto[i];
                }
            }
            // The first automatic retry registers the element and counts 1. The second counts 2
            // and is refused, so a failing element is retried only once.
            if (bAuto)
            {
                if (elemRelanceAuto != null)
                {
                    elemRelanceAuto.NbRelanceAuto++;
                    elem = elemRelanceAuto;
                }
                else
                {
                    _listeElemRelancesAuto.Add(elem);
                    elem.NbRelanceAuto++;
                }
                // on reessaye qu'une fois  
                if (elem.NbRelanceAuto > 1)
                {
                    bRelancer = false;
                }
            }
            else
            {
                // A manual add resets the counter, so the element gets one fresh automatic retry.
                if (elemRelanceAuto != null)
                {
                    elemRelanceAuto.NbRelanceAuto = 0;
                }
            }
            if (bRelancer)
            {
                _liste.Add(elem);
                return traiterPremierElement(out messageErreur);
            }
            // Even when a retry is refused, the next queued element is still started.
            traiterPremierElement(out messageErreur);
            return false;
        }

        public int NbQueueFile
        {
            get { return _liste.Count; }
        }

        /// <summary>
        /// Retourne true si le fichier est dans la file d'attente
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="projet"></param>
        /// <param name="pos">Position dans la file d'attente</param>
        /// <param name="size">Taille de la file d'attente</param>
        /// <returns></returns>
        public bool isInQueue(string fileName, string projet, out int pos, out int size)
        {
            pos = -1;
            size = _liste.Count;
            for (int i = 0; i < _liste.Count; i++)
            {
                if (_liste[i].cmp(fileName, projet))
                {
                    // Positions are 1-based, and pos stays -1 when the file is absent. The element
                    // being processed has already left the list, so it is not found here.
                    pos = i + 1;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Verifie si le FTP est vraiment en train de faire qq chose 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="projet"></param>
        public bool isFTPRunning(string fileName, string projet)
        {
            if (_currentElem != null && _currentElem.cmp(fileName, projet) && !_currentElem.FTPAborted)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// supprime un fichier de la liste d'attente
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="projet"></param>
        public bool supprimerDeLaFileAttente(string fileName, string projet)
        {
            int idx = -1;
            ElementFileAttente elem = null;
            for (int i = 0; i < _liste.Count && idx == -1; i++)
            {
                if (_liste[i].cmp(fileName, projet))
                {
                    elem = _liste[i];
                    idx = i;
                }
            }
            // This returns true only for a queued element; stopping the current one returns false.
            if (idx != -1)
            {
                elem.FTPElem.abortFTP();
                _liste.RemoveAt(idx);
                return true;
            }
            else
            {
                if (_currentElem != null && _currentElem.cmp(fileName, projet))
                {
                    /// Si l'élément est en cours de traitement, l'arrete de force sans relance automatique
                    _currentElem.FTPElem.abortFTP();
                    // Any counter above 1 refuses the automatic retry that the error from this
                    // abort would otherwise trigger.
                    _currentElem.NbRelanceAuto = 100;
                }
            }
            return false;
        }


        /// <summary>
        /// Lance le premier element de la liste dans sa propre processus Thread
        /// </summary>
        public bool traiterPremierElement(out string messageErreur)
        {
            messageErreur = "";
            // Only one element runs at a time. While the flag is set, or when the queue is empty,
            // this returns true without starting anything.
            if (!_bTraitementEnCours)
            {
                // The flag stays set after launch, and the FTP thread clears it through
                // TraitementEnCours when it finishes.
                _bTraitementEnCours = true;
                if (_liste.Count > 0)
                {
                    ElementFileAttente elem = _liste[0];
                    _currentElem = elem;
                    _liste.RemoveAt(0);
                    return _srap.lanceFTP(this, elem, out messageErreur);
                }
                _bTraitementEnCours = false;

            }
            return true;
        }

        public bool TraitementEnCours
        {
            get { return _bTraitementEnCours; }
            set {
                // Clearing the flag also forgets the current element, so isFTPRunning and
                // supprimerDeLaFileAttente no longer see it.
                if (!value)
                {
                    _currentElem = null;
                }
                _bTraitementEnCours = value; }
        }

        

    }
}
