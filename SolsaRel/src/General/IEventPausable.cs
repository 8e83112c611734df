/*
 * Contract for one read-write boolean flag named EventsPaused.
 */
namespace SolsaRel.General
{
   public interface IEventPausable
   {
      bool EventsPaused { get; set; }
   }
}
