/*
 * Holds two integer selection arrays, one for devices and one for outputs.
 */
namespace LanleVio.bean {
  class DanteRout {
    public int[] devChoose;
    public int[] outChoose;
  }
}
