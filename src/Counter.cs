/*
 * Tracks lives out of a maximum. LostLife never goes below 0, and GainLife caps the count at the
 * maximum; the CurrentLifes setter is not bounded by either limit.
 */
using System;

namespace Assets.Scripts
{
  /// <summary>Lives (or hearts) left out of a maximum.</summary>
  public class Counter
  {
    private int _currentLifes;
    private int _maxLifes;

    public Counter(int maxLifes) : this(maxLifes, maxLifes)
    {
    }

    public Counter(int maxLifes, int currentLifes)
    {
      _maxLifes = maxLifes;
      _currentLifes = currentLifes;
    }

    public int CurrentLifes
    {
      get { return _currentLifes; }
      set { _currentLifes = value; }
    }

    public int MaxLifes
    {
      get { return _maxLifes; }
    }

    public int LostLife()
    {
      if (_currentLifes > 0) _currentLifes--;
      return _currentLifes;
    }

    public void GainLife(int lifes)
    {
      _currentLifes = Math.Min(_currentLifes + lifes, _maxLifes);
    }
  }
}
