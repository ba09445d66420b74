#!/usr/bin/env python3
"""Computes the simulated spectra that SpectrumSimulator reads: each sample's X-ray lines
(Gaussian peaks whose width follows the detector resolution) over a Kramers continuum, seen
through a detector window. One Spectrum block per energy range (5, 10, 20, 40 keV) and process
time (1 to 6); Data holds NumberOfChannels little-endian int32 counts in base64.
Run from this folder: python3 make_spectra.py"""
import base64, math, struct

BEAM_KEV, CHANNELS, ZERO_CHANNEL = 20.0, 1024, 40
NOISE_FWHM_EV = [110, 85, 68, 56, 48, 42]  # electronic noise by process time 1..6
FE = [(6.404, 70), (7.058, 9), (0.705, 10)]
SAMPLES = {  # file: (mean Z, [(line energy keV, relative intensity)])
    "Mn_spectrum": (25, [(5.899, 100), (6.490, 13), (0.637, 25)]),
    "Steel_Spectrum": (26, FE + [(5.415, 22), (5.947, 3), (0.573, 3), (7.478, 8), (8.265, 1),
                                 (0.851, 1.5), (5.899, 2), (1.740, 2)]),
    "MgAlO2_inclusion_Spectrum": (11, [(0.525, 60), (1.254, 35), (1.487, 60)]
                                  + [(e, w / 9) for e, w in FE]),
    "TiN_inclusion_Spectrum": (15, [(4.511, 100), (4.932, 13), (0.452, 8), (0.392, 15)]
                               + [(e, w / 9) for e, w in FE]),
}


def efficiency(e_kev):
    """Transmission of the detector window, falling off at low energy."""
    return math.exp(-(0.3 / e_kev) ** 3)


def spectrum(z, lines, ev_per_channel, noise_fwhm):
    counts = []
    for channel in range(CHANNELS):
        e = (channel - ZERO_CHANNEL) * ev_per_channel / 1000.0
        if e <= 0.05:
            counts.append(0)
            continue
        value = 0.1 * z * max(BEAM_KEV - e, 0) / e * ev_per_channel
        for energy, weight in lines:
            fwhm = math.sqrt(noise_fwhm ** 2 + 2.3548 ** 2 * 0.115 * 3.64 * energy * 1000) / 1000
            sigma = fwhm / 2.3548
            value += weight * ev_per_channel / (sigma * math.sqrt(2 * math.pi)) * math.exp(-0.5 * ((e - energy) / sigma) ** 2)
        counts.append(int(round(value * efficiency(e))))
    return counts


for name, (z, lines) in SAMPLES.items():
    blocks = []
    for full_range in (5, 10, 20, 40):
        ev_per_channel = full_range  # 1024 channels of 5, 10, 20 or 40 eV
        for process_time, noise in enumerate(NOISE_FWHM_EV, 1):
            data = base64.b64encode(struct.pack("<%di" % CHANNELS, *spectrum(z, lines, ev_per_channel, noise)))
            blocks.append(f'  <Spectrum FullRange="{full_range}" ProcessTime="{process_time}" eVPerChannel="{ev_per_channel:g}" '
                          f'StrobeFwhm="{noise}" ZeroChannel="{ZERO_CHANNEL}" NumberOfChannels="{CHANNELS}">\n'
                          f'    <Data>{data.decode()}</Data>\n  </Spectrum>\n')
    with open(name + ".xml", "w") as f:
        f.write(f'<?xml version="1.0" encoding="utf-8"?>\n<!-- Computed by make_spectra.py: {name} at {BEAM_KEV:g} kV -->\n'
                f'<Spectra>\n{"".join(blocks)}</Spectra>\n')
