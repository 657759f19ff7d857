# Stand-in for pmdarima (see README), which Debian does not serve: auto_arima over statsmodels' ARIMA.
# The order (p, d, q) is searched as pmdarima does without seasonality (m = 1): d from KPSS tests
# of the differenced series, then p and q by the smallest AIC, with an intercept (a drift once differenced)
# as pmdarima adds when d < 2. Only what MelvoVio calls.
import warnings

import numpy as np
from statsmodels.tsa.arima.model import ARIMA
from statsmodels.tsa.stattools import kpss


class _Fitted:
    def __init__(self, result, order):
        self._result = result
        self.order = order

    def predict_in_sample(self):
        return np.asarray(self._result.fittedvalues, dtype=float)

    def predict(self, n_periods=10):
        return np.asarray(self._result.forecast(steps=n_periods), dtype=float)


def _ndiffs(y, max_d):
    d = 0
    while d < max_d and len(y) > 3 and np.ptp(y) > 0:
        with warnings.catch_warnings():
            warnings.simplefilter("ignore")
            if kpss(y, regression="c", nlags="auto")[1] >= 0.05:
                break
        y = np.diff(y)
        d += 1
    return d


def auto_arima(y, start_p=0, start_q=0, max_p=5, max_d=2, max_q=5, maxiter=50, trace=False, **kwargs):
    series = np.asarray(y, dtype=float).ravel()
    d = _ndiffs(series, min(max_d, 2))
    best = None
    for p in range(start_p, max_p + 1):
        for q in range(start_q, max_q + 1):
            with warnings.catch_warnings():
                warnings.simplefilter("ignore")
                try:
                    result = ARIMA(series, order=(p, d, q), trend="c" if d == 0 else "t" if d == 1 else "n").fit(method_kwargs={"maxiter": maxiter})
                except Exception:
                    continue
            if trace:
                print(" ARIMA(%d,%d,%d) AIC=%.3f" % (p, d, q, result.aic))
            if best is None or result.aic < best[0].aic:
                best = (result, (p, d, q))
    if best is None:
        raise ValueError("No ARIMA model could be fitted")
    return _Fitted(*best)
