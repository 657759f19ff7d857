# Stand-in for tbats (see README), which Debian does not serve. The model is exponential smoothing
# over statsmodels: additive trend, and an additive seasonal part of the given period when the
# series holds two full periods (trigonometric terms, Box-Cox and ARMA errors are not rebuilt).
# Only what MelvoVio calls: TBATS(...).fit(y) with y_hat and forecast(steps).
import warnings

import numpy as np
from statsmodels.tsa.holtwinters import ExponentialSmoothing


class _Model:
    def __init__(self, result):
        self._result = result
        self.y_hat = np.asarray(result.fittedvalues, dtype=float)

    def forecast(self, steps=1):
        return np.asarray(self._result.forecast(steps), dtype=float)


class TBATS:
    def __init__(self, seasonal_periods=None, use_arma_errors=True, use_box_cox=None, n_jobs=None, **kwargs):
        self.seasonal_periods = [p for p in (seasonal_periods or []) if p > 1]

    def fit(self, y):
        series = np.asarray(y, dtype=float).ravel()
        period = next((p for p in self.seasonal_periods if len(series) >= 2 * p), None)
        with warnings.catch_warnings():
            warnings.simplefilter("ignore")
            model = ExponentialSmoothing(series, trend="add", seasonal="add" if period else None,
                                         seasonal_periods=period, initialization_method="estimated")
            return _Model(model.fit())
