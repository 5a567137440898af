/*
 * Runs simulated annealing over any value type. Anneal starts from a guess, and on each step picks
 * one random candidate from the mutator's output. acceptanceFunction takes that candidate if its
 * energy is lower by more than epsilon, and otherwise with probability exp(-ΔE/T). The temperature
 * falls linearly by cooling_rate after each step until it reaches end_temperature. BestGuess holds
 * the most recently accepted state, not necessarily the lowest energy seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Maths.Fitting
{
    public class GenericSimulatedAnnealing<T>
    {
        private Func<T, IEnumerable<T>> _guess_muatator;
        private Func<T, double> _energy_calculator;
        private double _epsilon;
        private double _temperature;
        private Random _rand;

        public T BestGuess { get; set; }
        public double BestGuessEnergy { get; set; }

        public GenericSimulatedAnnealing(Func<T, IEnumerable<T>> guess_mutator, Func<T, double> energy_calculator, double epsilon = 0.0000001)
        {
            _guess_muatator = guess_mutator;
            _energy_calculator = energy_calculator;
            _epsilon = epsilon;
            _rand = new Random();
        }

        public void Anneal(T guess, double starting_temperature, double end_temperature, double cooling_rate)
        {
            _temperature = starting_temperature;
            BestGuess = guess;
            BestGuessEnergy = _energy_calculator(guess);
            do
            {
                var candidates = _guess_muatator(BestGuess);
                // An empty candidate sequence makes ElementAt(0) throw, since Next(0) returns 0.
                var candidate_guess = candidates.ElementAt(_rand.Next(candidates.Count()));
                var candidate_energy = _energy_calculator(candidate_guess);

                if(acceptanceFunction(BestGuessEnergy, candidate_energy))
                {
                    BestGuess = candidate_guess;
                    BestGuessEnergy = candidate_energy;
                }

                // The loop ends only if cooling_rate is positive. Start 10, end 0, rate 1 gives
                // ten steps, at temperatures 10 down to 1.
                _temperature -= cooling_rate;
            } while (_temperature > end_temperature);

        }

        private bool acceptanceFunction(double current_energy, double new_energy)
        {
            if (current_energy > new_energy + _epsilon)
            {
                return true;
            }
            else
            {
                // Current 5, new 6, T 2 gives exp(-0.5) ≈ 0.61. Equal energies give exp(0) = 1, so
                // they are always accepted.
                var prob = Math.Exp((current_energy - new_energy) / _temperature);
                return _rand.NextDouble() <= prob;
            }
        }

        private int nSidedDie(int N)
        {
            return _rand.Next(N) + 1;
        }
    }
}
