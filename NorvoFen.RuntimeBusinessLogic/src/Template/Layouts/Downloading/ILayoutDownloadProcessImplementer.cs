using System;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Downloading
{
    /// <summary>
    /// Diese Schnittstelle wird vom Downloadprozess benötigt, um bestimmte Prüfungen
    /// mit den abstrahierten Zugriffsmethoden duchzuführen (Licensing).
    /// Die Implementierung obliegt der Runtime-Projektklasse.
    /// </summary>
    public interface ILayoutDownloadProcessImplementer
    {
        /// <summary>
        /// Diese Methode prüft, ob der übergebene Stil zu dem gerade aktiven Projekt
        /// gehört (downloaded werden soll), oder ob der Download ignoriert und abgebrochen
        /// werden soll:
        /// 
        /// <para>
        /// War es ein Server-Update (welches verhindert werden soll), kann der Stil
        /// mit allen Mitteln nicht zu diesem Projekt hinzugefügt werden (Die Prüfung
        /// gegnüber der Lizenzierung des Projekts erfolgt hier uach).
        /// </para>
        /// 
        /// <para>
        /// Die zweite Regel ist, dss die Stil-Lizenzgruppe nicht höher als die
        /// Projektlizenzgruppe sein darf.
        /// </para>
        /// 
        /// Beide Regeln prüfen im Fehlerfalle per Exception ab.
        /// </summary>
        /// <param name="webProject">Projekt, zu dem der Download hinzugefügt werden soll.</param>
        /// <param name="layout">Geladener Informationskopf des Stils.</param>
        /// <param name="progressAction">Canceler-Objekt für Fortschrittsbalken.</param>
        void CheckDownloadLayout(WebProject webProject, LayoutHeaderInformation layout, Cancelable progressAction);
    }
}
