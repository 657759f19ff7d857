# Stand-in for mssa (see README), which Debian does not serve: singular spectrum analysis of one
# column. The series' trajectory matrix (window n // 2) is cut to the components that hold 90 % of
# its energy, the fitted values come back by diagonal averaging, and the later values by the linear
# recurrence of those components. Only what MelvoVio calls: mSSA().update_model(df) and
# predict(column, start, end) with its 'Mean Predictions'.
import numpy as np
import pandas as pd


class mSSA:
    def __init__(self, **kwargs):
        self._series = {}

    def update_model(self, df):
        for column in df.columns:
            self._series[column] = df[column].to_numpy(dtype=float)

    @staticmethod
    def _ssa(x, horizon):
        n = len(x)
        window = max(2, n // 2)
        k = n - window + 1
        trajectory = np.column_stack([x[i:i + window] for i in range(k)])
        u, s, vt = np.linalg.svd(trajectory, full_matrices=False)
        energy = np.cumsum(s ** 2) / np.sum(s ** 2)
        rank = int(np.searchsorted(energy, 0.9) + 1)
        low = (u[:, :rank] * s[:rank]) @ vt[:rank]
        fitted = np.array([np.mean(low[::-1, :].diagonal(i - window + 1)) for i in range(n)])
        pi = u[-1, :rank]
        nu2 = float(np.sum(pi ** 2))
        coefficients = (u[:-1, :rank] @ pi) / (1 - nu2) if nu2 < 1 else np.zeros(window - 1)
        values = list(fitted)
        for _ in range(horizon):
            values.append(float(np.dot(coefficients, values[-(window - 1):])) if window > 1 else values[-1])
        return np.array(values)

    def predict(self, column, start, end):
        x = self._series[column]
        values = self._ssa(x, max(0, end + 1 - len(x)))
        return pd.DataFrame({"Mean Predictions": values[start:end + 1]}, index=range(start, end + 1))
