using UnityEngine;

namespace CielaSpike
{
    /// <summary>
    /// Thread Ninja compares these sentinel objects by reference; a routine yields one to switch
    /// thread.
    /// </summary>
    public static class Ninja
    {
        public static readonly object JumpToUnity = new object();
        public static readonly object JumpBack = new object();
    }
  
                                    
}
