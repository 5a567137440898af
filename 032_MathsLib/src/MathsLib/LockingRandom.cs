namespace MathsLib{

 // The state and constructor of LockingRandom (its drawing methods are in RotationMatrices.cs).
 public partial class LockingRandom{

  /// <summary>
  /// Set to 1 once the shared seed generator is ready (RngAgentSupport).
  /// </summary>
  internal static int StaticCounter;

  /// <summary>
  /// Each thread gets its own generator, seeded from the shared seed generator under a lock.
  /// </summary>
  public LockingRandom(){
   this.localGenerator = new System.Threading.ThreadLocal<System.Random>(() => {
    lock(seedGenerator){
     return new System.Random(seedGenerator.Next());
    }
   });
  }
 }
}
