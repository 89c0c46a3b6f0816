using UnityEngine;
using Gpu = PjGlobal;

/// <summary>
/// Holds no data.
/// </summary>
class CSharedModel
{
  public CSharedModel()
  {
  }
}
