# Stand-in for prophet (see README), which Debian does not serve for Python. Prophet's additive
# model without its Bayesian fit: a linear trend plus Fourier terms of the yearly season (order 10)
# when the history spans two years and of the weekly one (order 3) for daily data spanning two weeks,
# fitted by least squares. Only what MelvoVio calls: Prophet().fit(df), make_future_dataframe,
# predict.
import numpy as np
import pandas as pd


def _fourier(days, period, order):
    return [f(2.0 * np.pi * k * days / period) for k in range(1, order + 1) for f in (np.sin, np.cos)]


class Prophet:
    def __init__(self, **kwargs):
        self.history = None

    def _design(self, ds):
        days = (pd.to_datetime(ds) - self._start).dt.total_seconds().to_numpy() / 86400.0
        columns = [np.ones_like(days), days / self._scale]
        for period, order in self._seasons:
            columns += _fourier(days, period, order)
        return np.column_stack(columns)

    def fit(self, df):
        self.history = df[["ds", "y"]].copy()
        self.history["ds"] = pd.to_datetime(self.history["ds"])
        self._start = self.history["ds"].min()
        span = (self.history["ds"].max() - self._start).days
        self._scale = max(span, 1)
        step = self.history["ds"].diff().dt.days.min() if len(self.history) > 1 else 0
        self._seasons = []
        if span >= 730:
            self._seasons.append((365.25, 10))
        if step == 1 and span >= 14:
            self._seasons.append((7.0, 3))
        x = self._design(self.history["ds"])
        self._beta, *_ = np.linalg.lstsq(x, self.history["y"].to_numpy(dtype=float), rcond=None)
        return self

    def make_future_dataframe(self, periods, freq="D", include_history=True):
        last = self.history["ds"].max()
        future = pd.date_range(start=last, periods=periods + 1, freq=freq)[1:]
        dates = pd.concat([self.history["ds"], pd.Series(future)]) if include_history else pd.Series(future)
        return pd.DataFrame({"ds": dates.reset_index(drop=True)})

    def predict(self, df):
        result = pd.DataFrame({"ds": pd.to_datetime(df["ds"]).reset_index(drop=True)})
        result["yhat"] = self._design(result["ds"]) @ self._beta
        return result
