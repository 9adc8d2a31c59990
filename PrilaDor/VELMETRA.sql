-- Schéma de la base VELMETRA (tables lues et écrites par PrilaDor), avec les paramètres par défaut.
CREATE TABLE [Parametres] (paramKey nvarchar(255) PRIMARY KEY, paramValue nvarchar(255) NULL, paramCategory nvarchar(255) NULL, paramDisplayName nvarchar(255) NULL);
CREATE TABLE [Contact] (CodeContact nvarchar(255), Nom nvarchar(255), Prenom nvarchar(255), PosteTravail nvarchar(255));
CREATE TABLE [Projet] (Reference nvarchar(255) PRIMARY KEY, EstModele bit, EstSecurise bit, Titre nvarchar(255), Description ntext, DateCreation nvarchar(50), DateModification nvarchar(50), OptionMailAlerte bit, MailAlertePrincipal nvarchar(255), MailAlerteSecondaire nvarchar(255), DureeAvantArchivage int, Avancement nvarchar(50), CommentaireValidation ntext, DernierePositionLecture float, IsLocked bit, NomValidateur nvarchar(255), PrenomValidateur nvarchar(255), DateValidation nvarchar(50));
CREATE TABLE [FichierAudio] (Reference nvarchar(255), Nom nvarchar(255), Avancement nvarchar(50), IdJob nvarchar(255), NiveauVolume float, TraitementAnnule bit, TraitementEnErreur bit, NumeroDePiste int, InclureBondeSon bit, ReferenceProjet nvarchar(255), FichierOriginal nvarchar(255));
CREATE TABLE [FichierTranscription] (Nom nvarchar(255), ReferenceProjet nvarchar(255), IdJob nvarchar(255), Avancement nvarchar(50), Final bit);
CREATE TABLE [Fusion] (Ordre int, ReferenceProjet nvarchar(255), IdJob nvarchar(255), IDJobFusion nvarchar(255));
CREATE TABLE [Locuteur] (Nom nvarchar(255), Prenom nvarchar(255), Civilite nvarchar(50), Fonction nvarchar(255), ReferenceProjet nvarchar(255), NombreIntervention int, EstLocuteurSrap bit, NomOriginelSrap nvarchar(255), NomAffecteSrap nvarchar(255));
INSERT INTO [Parametres] (paramKey, paramValue, paramCategory, paramDisplayName) VALUES
('ScoreCorrect', '0.8', 'System', NULL),
('ScoreIncorrect', '0.5', 'System', NULL),
('ActiverPauseAuto', 'True', 'BooleanParameters', NULL),
('ActiverSecuriteAuto', 'False', 'BooleanParameters', NULL),
('MinWidth', '1024', 'ValueParameters', 'Largeur minimum de l''écran'),
('MinHeight', '768', 'ValueParameters', 'Hauteur minimum de l''écran'),
('AdresseMailPrincipale', '', 'ValueParameters', 'Adresse email principale par défaut'),
('AdresseMailSecondaire', '', 'ValueParameters', 'Adresse email secondaire par défaut'),
('NbSeconceAvanceRapide', '5', 'ValueParameters', 'Nombre de secondes en avance rapide'),
('NbSeconceRetourRapide', '5', 'ValueParameters', 'Nombre de secondes en retour rapide'),
('DbVersion', '2.2.0.0', 'System', NULL),
('HighScoreColor', '#FF000000', 'Color', NULL),
('MediumScoreColor', '#FF808080', 'Color', NULL),
('LowScoreColor', '#FFFF0000', 'Color', NULL),
('ReadTextForeColor', '#FF000000', 'Color', NULL),
('ReadTextBackgroundColor', '#FFFFFF00', 'Color', NULL),
('AddedTextForeColor', '#FF0000FF', 'Color', NULL),
('AddedTextBackgroundColor', '#FFFFFFFF', 'Color', NULL),
('OnMouseOverColor', '#FFC0C0C0', 'Color', NULL),
('CorrectedTextColor', '#FF008000', 'Color', NULL),
('NbSecondeAvantLectureBoucle', '2', 'ValueParameters', 'Nombre de secondes avant la lecture en boucle'),
('NbSecondeApresLectureBoucle', '2', 'ValueParameters', 'Nombre de secondes après la lecture en boucle'),
('TimerSaves', '60', 'ValueParameters', 'Fréquence d''enregistrement du texte (en secondes)'),
('LoopingBackgroundColor', '#FFC2C2FF', 'Editor', NULL),
('SecurityPassword', '', 'System', NULL),
('ApplicationFilesPath', 'C:\VELMETRA', 'System', NULL),
('URLServerUpdate', 'https://www.transcription-vendor.example/update/', 'System', NULL),
('URLServiceLicence', 'https://www.transcription-vendor.example/webservices/licence.php', 'System', NULL),
('Cle_Licence', '', 'System', NULL);
