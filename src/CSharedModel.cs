/*
 * Empty class whose constructor does nothing; it carries no state.
 */
using UnityEngine;

class CSharedModel
{
  public CSharedModel()
  {
  }
}
