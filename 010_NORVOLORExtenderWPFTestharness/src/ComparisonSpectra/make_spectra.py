# Computes the three comparison spectra MainWindow loads, in the Extender's ED spectrum format
# (DataFactory.LoadEdSpectrum): a 20 kV bremsstrahlung background plus Gaussian X-ray lines as
# wide as the detector's resolution, with Poisson counting noise from a fixed seed.
# Run: python3 make_spectra.py (writes the .spec files beside it).
import math
import random

CHANNELS, WIDTH, BEAM_KEV = 2048, 0.01, 20.0
SPECTRA = {
    # label: (live seconds, background counts per channel at 1 keV, [(energy keV, peak counts)])
    "Nickel": (60, 60, [(7.477, 60000), (8.265, 8000), (0.851, 15000)]),
    "Preview spectrum": (5, 8, [(6.403, 5000), (7.058, 700), (5.414, 1300), (5.947, 180), (7.477, 500), (0.705, 600)]),
    "Tungsten particle": (60, 50, [(1.775, 40000), (8.398, 12000), (9.672, 7000), (0.277, 6000), (0.525, 2500)]),
}


def fwhm(energy):
    # 51 eV electronic noise and the statistics of charge creation in silicon, in keV.
    return math.sqrt(51 * 51 + 2.42 * energy * 1000) / 1000


def poisson(rng, mean):
    if mean > 30:
        return max(0, round(rng.gauss(mean, math.sqrt(mean))))
    count, product, limit = 0, rng.random(), math.exp(-mean)
    while product > limit:
        count, product = count + 1, product * rng.random()
    return count


def counts(rng, live, background, lines):
    result = []
    for channel in range(CHANNELS):
        energy = channel * WIDTH
        mean = 0.0
        if 0 < energy < BEAM_KEV:
            # Kramers' law, cut off at low energy by the detector window's absorption.
            mean += background * (BEAM_KEV - energy) / energy * (1 - math.exp(-(energy / 0.8) ** 3))
        for centre, area in lines:
            sigma = fwhm(centre) / 2.3548
            mean += area * WIDTH / (sigma * math.sqrt(2 * math.pi)) * math.exp(-0.5 * ((energy - centre) / sigma) ** 2)
        result.append(poisson(rng, mean))
    return result


rng = random.Random(14)
for label, (live, background, lines) in SPECTRA.items():
    data = counts(rng, live, background, lines)
    with open(label + ".spec", "w", encoding="utf-8", newline="\n") as f:
        f.write("Format=NORVOLOR.Extender.EdSpectrum 1\n")
        f.write("Label=%s\n" % label)
        f.write("RealTimeSeconds=%r\nLiveTimeSeconds=%r\n" % (live * 1.25, float(live)))
        f.write("ZeroChannelValue=0\nChannelWidth=%r\nIdentifiedElements=\n" % WIDTH)
        f.write("NumberOfChannels=%d\nData=%s\n" % (CHANNELS, ",".join(str(c) for c in data)))
